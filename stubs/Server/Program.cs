// Stand-in for the game's account/progress server: command-line entry (--port N, default 8420; --data FILE keeps its records); stops at the end of stdin.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 8420;
        int i = Array.IndexOf(args, "--port");
        int d = Array.IndexOf(args, "--data");
        if (i >= 0 && (i + 1 >= args.Length || !int.TryParse(args[i + 1], out port)) || d >= 0 && d + 1 >= args.Length)
        {
            Console.Error.WriteLine("usage: Server [--port N] [--data FILE]");
            return 2;
        }
        using StandInServer server = new StandInServer(port, d >= 0 ? args[d + 1] : null);
        Console.WriteLine("listening on http://127.0.0.1:" + server.Port + "/api/1/");
        while (Console.In.Read() != -1) { }
        return 0;
    }
}

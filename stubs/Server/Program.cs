// Stand-in for the game's account/progress server: command-line entry (--port N, default 8420); stops at the end of stdin.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 8420;
        int i = Array.IndexOf(args, "--port");
        if (i >= 0 && (i + 1 >= args.Length || !int.TryParse(args[i + 1], out port)))
        {
            Console.Error.WriteLine("usage: Server [--port N]");
            return 2;
        }
        using StandInServer server = new StandInServer(port);
        Console.WriteLine("listening on http://127.0.0.1:" + server.Port + "/api/1/");
        while (Console.In.Read() != -1) { }
        return 0;
    }
}

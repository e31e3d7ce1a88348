// Stand-in for the game's account/progress server: command-line entry (--port N, default 8420).
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 8420;
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            string v = a.StartsWith("--port=") ? a.Substring(7) : a == "--port" && i + 1 < args.Length ? args[++i] : null;
            if (v != null && !int.TryParse(v, out port))
            {
                Console.Error.WriteLine("usage: Server [--port N]");
                return 2;
            }
        }
        ManualResetEventSlim stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        using StandInServer server = new StandInServer(port);
        Console.WriteLine("listening on http://127.0.0.1:" + server.Port + "/api/1/");
        Console.Out.Flush();
        new Thread(() => { while (Console.In.Read() != -1) { } stop.Set(); }) { IsBackground = true }.Start();
        stop.Wait();
        return 0;
    }
}

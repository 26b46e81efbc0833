// Starts the WSPDA stand-in (WSPDAServer): dotnet run --project stubs/NavWS -- [port]
using System;
using System.Threading;

namespace NavWSStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7047;
            using (var server = new WSPDAServer(port))
            {
                server.Start();
                Console.WriteLine("Stand-in WSPDA : http://127.0.0.1:" + port + "/<chemin>/Codeunit/WSPDA (Ctrl+C pour arrêter)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

// Starts the Device stand-in: dotnet run --project stubs/Device -- [properties file]
using System;
using System.IO;

namespace DeviceStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            Host.Init(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".navwms-properties.json"));
            var screen = new Screen();
            Console.Write(screen.Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                screen.Command(line);
        }
    }
}

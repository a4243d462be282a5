// The host's console: starts the app, then reads one command a line (terminal or pipe) and prints the screen after each.
using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            var host = new DeviceHost();
            Console.Write(host.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().ToLowerInvariant() == "quit") break;
                Console.WriteLine("> " + line);
                Console.Write(host.Run(line));
            }
            host.Stop();
        }
    }
}

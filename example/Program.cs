using System;
using Android.OS;

namespace MagnetMadness.Example
{
    /// <summary>
    /// Starts the app as Android would, with its files in the folder given on the command line
    /// (else ./files) and, if a second argument names one, on a device of that maker; then feeds it
    /// what a player types.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 1)
            {
                Build.Manufacturer = args[1];
            }
            var host = new AppHost(args.Length > 0 ? args[0] : "files");
            host.Start();
            Console.WriteLine("[scene] " + host.SceneName);
            host.Run(Console.In, Console.Out);
        }
    }
}

// Phone stand-in: starts the app in the folder given by --app-dir (default ./phone-data), then reads
// one command a line from standard input until it ends.
using System;
using System.Globalization;
using System.IO;

namespace Gallevan.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var appDir = "phone-data";
            for (var i = 0; i < args.Length - 1; i++)
                if (args[i] == "--app-dir")
                    appDir = args[i + 1];
            Directory.CreateDirectory(appDir);
            Directory.SetCurrentDirectory(appDir);
            Xamarin.Essentials.FileSystem.AppDataDirectory = Directory.GetCurrentDirectory();
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");

            var phone = new PhoneHost(Console.Out);
            phone.Start();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                    phone.Print($"> {line.Trim()}");
                phone.Execute(line);
            }
            return 0;
        }
    }
}

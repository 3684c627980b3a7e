// Stands in for the phone (003 SplashScreen, its MainActivity and the screen): starts the app in an app
// folder (argument, else BUEFFELN_APPDATA, else the user's local application data) and works it by
// commands from standard input, printing the page after each: tap TEXT | enter LABEL VALUE |
// web ACTION DATA | back | show | quit.
using System;
using System.Linq;
using Bueffeln.Logic;
using Bueffeln.Platform;

namespace Bueffeln.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { if (Environment.GetEnvironmentVariable("FCE") != null) Console.WriteLine("FCE: " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + new System.Diagnostics.StackTrace(1, true).ToString().Split('\n').Take(12).Aggregate((a, b) => a + "\n" + b)); };
            Phone.Start(args.Length > 0 ? args[0] : FileHandler.AppDataFolder);
            Screen.WaitIdle();
            Console.WriteLine(Screen.Tree());
            string line;
            while (!PlatformInit.HasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                var error = Screen.Execute(line);
                if (!PlatformInit.HasQuit)
                    Console.WriteLine(error ?? Screen.Tree());
            }
            Phone.Leave();
        }
    }
}

// Stands in for the phone (Bueffeln.Droid's SplashScreen, its MainActivity and the screen): starts the app in an app
// folder (argument, else BUEFFELN_APPDATA, else the user's local application data) and works it by
// commands from standard input, printing the page after each: tap TEXT (or TYPE#N, the n-th element
// of that type) | enter LABEL VALUE | web ACTION DATA | back | show | quit.
using System;
using Bueffeln.Logic;
using Bueffeln.Platform;

namespace Bueffeln.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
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

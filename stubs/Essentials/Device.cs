// Stand-in for Xamarin.Essentials' DeviceDisplay, DeviceInfo, MainThread and Launcher:
// a desktop display of density 1, the OS version of this machine, calls run at once,
// and opened URIs are recorded (there is no browser or mail app behind them).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 1);
    }

    public static class DeviceInfo
    {
        public static Version Version => Environment.OSVersion.Version;
    }

    public static class MainThread
    {
        /// <summary>Runs the action through the host's dispatcher when one is set, else at once.</summary>
        public static Action<Action> Dispatcher { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Dispatcher != null) Dispatcher(action); else action();
        }
    }

    public static class Launcher
    {
        /// <summary>Every URI the app asked to open, in order.</summary>
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task<bool> OpenAsync(Uri uri)
        {
            Opened.Add(uri);
            Console.WriteLine("[launcher] open " + uri);
            return Task.FromResult(true);
        }

        public static Task<bool> OpenAsync(string uri) => OpenAsync(new Uri(uri));
    }
}

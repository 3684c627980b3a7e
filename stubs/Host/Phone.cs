// Stands in for Bueffeln.Droid's SplashScreen and the MainActivity it starts (not in the sources): Forms' platform,
// App.Initialize, then new App() shown and started (LoadApplication); the back key and leaving the app.
// Unhandled exceptions go to the app's UnhandledExceptionHelper, as SplashScreen attaches them.
using System;
using System.Threading.Tasks;
using Bueffeln.Platform;
using Bueffeln.Shared;
using Xamarin.Forms;

namespace Bueffeln.Host
{
    public static class Phone
    {
        public static App App { get; private set; }

        /// <summary>Starts the app in the given app folder, as the phone does on a tap on its icon.</summary>
        public static App Start(string appFolder)
        {
            // SplashScreen.OnCreate, before anything else: the process's unhandled exceptions are reported quietly, the main
            // thread's after asking the user (here on a thread of their own, as the alert is answered on the main thread); then the app ends.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => UnhandledExceptionHelper.HandleException(e.ExceptionObject);
            MainThreadDispatcher.UnhandledException += ex => Task.Run(() =>
            {
                UnhandledExceptionHelper.ReportUnhandledException(ex);
                Device.PlatformServices.QuitApplication();
            });
            PlatformInit.Init(appFolder);
            // MainActivity tells the app what device it runs on.
            DeviceInformationHandler.DeviceInformation = new Bueffeln.Dtos.Gui.DeviceInformation
            {
                ScreenWidth = Device.Info.ScaledScreenSize.Width,
                ScreenHeight = Device.Info.ScaledScreenSize.Height,
                ScaleFactor = Device.Info.ScalingFactor,
                DeviceFamily = Device.Idiom.ToString(),
                OperatingSystem = Device.RuntimePlatform,
                SystemVersion = Xamarin.Essentials.DeviceInfo.Version.ToString(),
            };
            // SplashScreen.OnCreate: App.Initialize, whose callback starts MainActivity (new App(), LoadApplication).
            App app = null;
            PlatformInit.Invoke(() => App.Initialize(result => PlatformInit.MainThread.Post(_ => app = new App(), null)));
            PlatformInit.WaitIdle();
            Renderer.LoadApplication(App = app);
            PlatformInit.WaitIdle();
            return app;
        }

        /// <summary>The back key: the page handles it (MainActivity.OnBackPressed); unhandled, the activity ends.</summary>
        public static void Back()
        {
            if (!App.MainPage.SendBackButtonPressed())
            {
                Device.PlatformServices.QuitApplication();
            }
        }

        /// <summary>Leaving the app: the activity pauses (OnSleep, properties saved).</summary>
        public static void Leave()
        {
            PlatformInit.Invoke(() => App.SendSleep());
            PlatformInit.WaitIdle();
        }
    }
}

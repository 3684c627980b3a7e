// Stands in for the phone's start-up (Bueffeln.Droid's SplashScreen: Xamarin.Forms.Forms.Init before App.Initialize):
// Xamarin.Forms' platform services for a console or test process, and every phone service stand-in
// registered with Xamarin's DependencyService, the fallback of BueffelnDependencyService.Get.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bueffeln.Platform
{
    public static class PlatformInit
    {
        /// <summary>The app's private folder (the phone's personal folder): database, properties, outbox.</summary>
        public static string AppDataFolder { get; private set; }

        public static MainThreadDispatcher MainThread { get; private set; }

        /// <summary>What the phone did that has no screen here (speech, vibration, mails, store ...), in order.</summary>
        public static List<string> Events { get; } = new List<string>();

        public static event Action<string> EventRecorded;

        /// <summary>Raised when the app asks to be closed (Android would finish the activity).</summary>
        public static event Action QuitRequested;

        public static bool HasQuit { get; private set; }

        /// <summary>Does what Forms.Init does on the phone and registers the phone services; may be called again with another folder.</summary>
        public static void Init(string appDataFolder)
        {
            AppDataFolder = Path.GetFullPath(appDataFolder);
            Directory.CreateDirectory(AppDataFolder);
            // The phone has one personal folder: the app's files (Logic.FileHandler) lie there too.
            Bueffeln.Logic.FileHandler.AppDataFolder = AppDataFolder;
            HasQuit = false;
            lock (Events) Events.Clear();
            if (MainThread == null)
            {
                MainThread = new MainThreadDispatcher();
            }

            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            Xamarin.Essentials.MainThread.Dispatcher = Device.BeginInvokeOnMainThread;

            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();

            DependencyService.Register<ISQLite, SQLite>();
            DependencyService.Register<ITextMeter, TextMeter>();
            DependencyService.Register<ITextToSpeech, TextToSpeech>();
            DependencyService.Register<ISoundHandler, SoundHandler>();
            DependencyService.Register<IVibrationHandler, VibrationHandler>();
            DependencyService.Register<IMailHandler, MailHandler>();
            DependencyService.Register<IRateApp, RateApp>();
            DependencyService.Register<IScreenshotHandler, ScreenshotHandler>();
            DependencyService.Register<IOrientationHandler, OrientationHandler>();
            DependencyService.Register<IPermissionHandler, PermissionHandler>();
            DependencyService.Register<IStatusBarHandler, StatusBarHandler>();
            DependencyService.Register<ILocalPushNotification, LocalPushNotification>();
            DependencyService.Register<IApplicationHandler, ApplicationHandler>();
            DependencyService.Register<IDrawingHandler, DrawingHandler>();
            DependencyService.Register<IImageMeter, ImageMeter>();
            DependencyService.Register<IInAppPurchaseHandler, InAppPurchaseHandler>();
            DependencyService.Register<ILicenseHandler, LicenseHandler>();
        }

        /// <summary>Notes something the phone did; the host prints it.</summary>
        public static void Record(string text)
        {
            lock (Events) Events.Add(text);
            Console.WriteLine("[phone] " + text);
            EventRecorded?.Invoke(text);
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Invoke(Action action) => MainThread.Send(_ => action(), null);

        /// <summary>Starts the function on the main thread and waits until its task is done.</summary>
        public static void Run(Func<Task> function)
        {
            Task task = null;
            Invoke(() => task = function());
            task.GetAwaiter().GetResult();
        }

        /// <summary>Waits (from another thread) until the main thread has had nothing to do for quietMs (longer than the
        /// 200 ms a message box button waits before it acts); false on timeout.</summary>
        public static bool WaitIdle(int quietMs = 300, int timeoutMs = 30000) => MainThread.WaitIdle(quietMs, timeoutMs);

        internal static void Quit()
        {
            Record("quit application");
            HasQuit = true;
            QuitRequested?.Invoke();
        }
    }
}

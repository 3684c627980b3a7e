using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Bueffeln.Controls;
using Bueffeln.Host;
using Bueffeln.Menu;
using Bueffeln.Platform;
using Bueffeln.WebService;
using Xamarin.Forms;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The app as the tests use it: started once per test process exactly as stubs/Host starts it
    /// (Phone.Start) in a temp app folder, with the study service in-process on 127.0.0.1:8765 (the
    /// configured WebserviceDomain) and a temp data folder. Tests call Start() first, then drive the
    /// app like a user; the commands are the host's (Screen), waiting until the app is idle.
    /// </summary>
    public static class TestApp
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "bueffeln-tests-" + Guid.NewGuid().ToString("N"));

        public static string AppFolder => Path.Combine(Folder, "app");

        public static StudyService Service { get; } = new StudyService();

        /// <summary>The page the app showed right after its start.</summary>
        public static string FirstScreen { get; }

        /// <summary>The starts the app had counted then (a logout later resets the app's settings).</summary>
        public static int FirstStarts { get; }

        static TestApp()
        {
            // Another test run on this machine may hold the port for a while.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    Service.Start(8765, Path.Combine(Folder, "webservice"));
                    break;
                }
                catch (HttpListenerException) when (attempt < 180)
                {
                    Thread.Sleep(1000);
                }
            }
            Phone.Start(AppFolder);
            Screen.WaitIdle();
            FirstScreen = Screen.Tree();
            FirstStarts = BueffelnHelper.GetSettings().AnzahlStarts;
        }

        /// <summary>Makes sure the app runs; it starts only once per test process.</summary>
        public static void Start()
        {
        }

        /// <summary>The visible page as the host prints it.</summary>
        public static string Tree => Screen.Tree();

        /// <summary>The view key of the main content (MainPageModel.ViewKey).</summary>
        public static string ViewKey => App.MainPageModel?.ViewKey;

        public static void Tap(string text) => Do("tap " + text);

        public static void Enter(string label, string value) => Do("enter \"" + label + "\" " + value);

        public static void Web(string action, string data) => Do("web " + action + " " + data);

        public static void Back() => Do("back");

        /// <summary>Opens a view as a menu item does (MenuHelper's menu event) and waits until it is shown.</summary>
        public static void GoTo(string viewKey, string headerText = "")
        {
            Invoke(() => MenuHelper.ThrowMenuItemCalledEvent(viewKey, headerText));
            WaitIdle();
        }

        /// <summary>Logs in through the start view's login form; the account is registered first through the app's own client.</summary>
        public static void Login(string user, string password)
        {
            BueffelnHelper.GetService<IWebServiceAccess>().RegisterUser(user, user + "@example.org", password, "0").Wait();
            GoTo("StartView");
            Enter(BueffelnHelper.Translate("LoginView_User"), user);
            Enter(BueffelnHelper.Translate("LoginView_Password"), password);
            Tap(BueffelnHelper.Translate("RegisterView_HierEinloggen"));
        }

        public static void WaitIdle() => Screen.WaitIdle();

        /// <summary>Waits for what the app does in the background; fails with what was awaited and the page shown.</summary>
        public static void WaitFor(Func<bool> done, string what = "", int seconds = 30)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !done() && DateTime.UtcNow < end;)
            {
                Thread.Sleep(50);
                WaitIdle();
            }
            Assert.True(done(), what + Environment.NewLine + Tree);
        }

        /// <summary>Taps a message box's button (the box answers after a moment) and waits until the box is closed.</summary>
        public static void Schliessen(string button)
        {
            Tap(BueffelnHelper.Translate(button));
            WaitFor(() => !Tree.Contains("MessageBoxOverlay"));
        }

        /// <summary>A button showing the text takes a tap: the app clears a button's lock off the main thread after its text is set.</summary>
        public static bool Unlocked(string text) => Invoke(() => Descendants(Phone.App.MainPage).OfType<RoundedButton>().Any(a => a.Text == text && !a.IsLocked));

        /// <summary>The shown element of that type that was added last.</summary>
        public static TElement Find<TElement>() where TElement : Element =>
            Invoke(() => Descendants(Phone.App.MainPage).OfType<TElement>().LastOrDefault());

        public static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>Runs app code on the main thread, as the phone's UI thread would.</summary>
        public static void Invoke(Action action) => PlatformInit.Invoke(action);

        public static T Invoke<T>(Func<T> function)
        {
            T result = default(T);
            PlatformInit.Invoke(() => result = function());
            return result;
        }

        static void Do(string command)
        {
            string error = Screen.Execute(command);
            if (error != null)
                throw new InvalidOperationException(command + ": " + error + Environment.NewLine + Screen.Tree());
        }
    }
}

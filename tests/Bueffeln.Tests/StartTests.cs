using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Bueffeln.Platform;
using SQLite;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The start and the back button. A start in a fresh app folder runs the host program
    /// (stubs/Host) in its own process, as the phone starts the app.
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            TestApp.Start();
        }

        internal static string RunHost(string folder, string commands = "quit\n")
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Bueffeln.Host.dll") + "\" \"" + folder + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (var host = Process.Start(start))
            {
                host.StandardInput.Write(commands);
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
        }

        static string NewFolder() => Path.Combine(TestApp.Folder, Guid.NewGuid().ToString("N"));

        [Fact]
        public void Start_FirstScreenThenSecondStartFindsTheDatabaseAndCountsStarts()
        {
            // A new install without an account: GuiAppStartHelper shows the start view's login.
            Assert.Contains("StartView", TestApp.FirstScreen);
            Assert.Contains(BueffelnHelper.Translate("LoginView_User"), TestApp.FirstScreen);
            Assert.Equal(1, TestApp.FirstStarts);

            string folder = NewFolder();
            Assert.Contains("StartView", RunHost(folder));
            string db = Path.Combine(folder, BueffelnHelper.Config().GetDbName());
            using (var connection = new SQLiteConnection(db))
                connection.Execute("CREATE TABLE Zweitstart (x int)");

            Assert.Contains("StartView", RunHost(folder));
            using (var connection = new SQLiteConnection(db))
                Assert.Equal(1, connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = 'Zweitstart'"));
            using (var properties = File.OpenRead(Path.Combine(folder, "PropertyStore.forms")))
                Assert.Equal(2, ((Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(properties))["AnzahlStarts"]);
        }

        [Fact]
        public void Start_EmptyDatabaseFileIsReplacedAndAFailedCopyShowsNoDbPage()
        {
            // A database file without tables is deleted and copied again from the catalogue.
            string folder = NewFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, BueffelnHelper.Config().GetDbName()), new byte[0]);
            Assert.Contains("StartView", RunHost(folder));

            // The catalogue cannot be copied where a folder takes the database's name: no database.
            folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, BueffelnHelper.Config().GetDbName()));
            string output = RunHost(folder);
            Assert.Contains("NoDbPage", output);
            Assert.Contains(BueffelnHelper.Translate("NoDbText"), output);
        }

        [Fact]
        public void BackButton_RootViewAsksForASecondBackThatLeaves_SubViewReturns()
        {
            TestApp.GoTo("BedienungshilfeView");
            TestApp.Back();
            Assert.Equal("ThemenAuswahlView", TestApp.ViewKey);

            // The first back on a root view only warns (a back within the last 2 seconds would leave).
            Thread.Sleep(2100);
            bool left = false;
            Action quit = () => left = true;
            PlatformInit.QuitRequested += quit;
            try
            {
                TestApp.Back();
                Assert.False(left);
                TestApp.Back();
                Assert.True(left);
                // The toast is shown off the main thread and stays for the 2 seconds.
                TestApp.WaitFor(() => TestApp.Tree.Contains(BueffelnHelper.Translate("DoubleTapExitWarning")), "exit warning toast", 5);
            }
            finally
            {
                PlatformInit.QuitRequested -= quit;
            }
        }
    }
}

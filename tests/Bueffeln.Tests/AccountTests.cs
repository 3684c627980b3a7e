/*
 * Runs the account flows end to end against the study service: each test makes its own account,
 * sets up its subscription, purchase or tester flag through TestApp.Service, then enters text and
 * taps buttons that it finds by their translated labels. Results are read from the view tree, from
 * toasts, from settings and from app services, and some are checked again directly with the
 * service. Until, Toast and ToastGone poll the tree, because the app finishes its work in the
 * background and a toast still on screen hides the next one. The web sync test also starts a
 * second install in its own folder and reads that install's SQLite database.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// Login, register, forgot password, profile and web sync, worked through the start
    /// view, the profile and the sync view against the study service (TestApp.Service).
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Internal so that other test classes can reuse it; it is used as a topic id, and
        /// LoginErsteHilfe subscribes accounts to it.
        /// </summary>
        internal const string ErsteHilfe = "17f86ce2-063f-4873-a998-f1d22766eb89";
        /// <summary>
        /// Given to an account only as a purchase; after login the login test expects the settings'
        /// Vollversionen to equal exactly this id.
        /// </summary>
        const string Pilzkunde = "83258409-9add-495d-b50d-197e70861a60";

        public AccountTests()
        {
            // xUnit makes a new instance for each test, so this runs before every test.
            TestApp.Start();
        }

        /// <summary>
        /// Fields and buttons are addressed by their visible text, so keys are turned into the text
        /// the app shows.
        /// </summary>
        static string T(string key) => BueffelnHelper.Translate(key);

        /// <summary>An account of its own for the test, created through the app's client.</summary>
        static string NewUser(string password = "geheim1")
        {
            // Eight hex characters of a new GUID give a name unique to the run, 11 characters in
            // all, long enough for the service's check, which rejects the 5-letter minimum's
            // "abcd" in the register test.
            string user = "acc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal("ok", BueffelnHelper.GetService<IWebServiceAccess>().RegisterUser(user, user + "@example.org", password, "0").Result);
            return user;
        }

        /// <summary>Waits until the tree shows what the app does in the background.</summary>
        internal static string Until(Func<string, bool> shown)
        {
            // Returns the tree that matched, so that a caller such as Toast can parse it.
            string tree = TestApp.Tree;
            // The deadline is taken once, 20 seconds from the first read, and the tree is read
            // again after every wait.
            for (var end = DateTime.UtcNow.AddSeconds(20); !shown(tree) && DateTime.UtcNow < end; tree = TestApp.Tree)
            {
                Thread.Sleep(50);
                TestApp.WaitIdle();
            }
            // On a timeout the last tree read is the failure message, showing what was on screen
            // instead.
            Assert.True(shown(tree), tree);
            return tree;
        }

        /// <summary>The text of the toast the app shows next; waits until it is gone again (a shown toast hides the next).</summary>
        static string Toast()
        {
            // Captures the quoted text of the Label that follows "  Toast"; for a toast labelled
            // "Wurde versendet" this gives Wurde versendet, and an empty string if no such label
            // follows.
            string text = Regex.Match(Until(a => a.Contains("  Toast")), "  Toast\\s+Label \"([^\"]*)\"").Groups[1].Value;
            // Waiting for the toast to leave means the next call cannot read the same toast twice.
            Until(a => !a.Contains("  Toast"));
            return text;
        }

        /// <summary>Waits until a toast shown is gone (a shown toast swallows the next one).</summary>
        internal static void ToastGone()
        {
            // The pause comes first, so that a toast which the previous step shows a little later
            // is waited for rather than missed.
            Thread.Sleep(300);
            Until(a => !a.Contains("  Toast"));
        }

        /// <summary>The start view, once a notice toast it may show on opening is gone.</summary>
        static void GoToStartView()
        {
            TestApp.GoTo("StartView");
            ToastGone();
        }

        static void LoginForm(string user, string password)
        {
            // Callers check the outcome themselves; nothing here waits for the login to finish.
            TestApp.Enter(T("LoginView_User"), user);
            TestApp.Enter(T("LoginView_Password"), password);
            TestApp.Tap(T("RegisterView_HierEinloggen"));
        }

        /// <summary>Logs in an account subscribed to Erste Hilfe (the login downloads it) and learns that topic.</summary>
        internal static string LoginErsteHilfe()
        {
            string user = NewUser();
            // The subscription is set before login, since the login is what downloads subscribed
            // topics.
            TestApp.Service.AddAbo(user, ErsteHilfe);
            TestApp.Login(user, "geheim1");
            // The login is done only once the topic selection view is open.
            Until(a => TestApp.ViewKey == "ThemenAuswahlView");
            // The setting is changed on the app's thread through Invoke.
            TestApp.Invoke(() => BueffelnHelper.GetSettings().AktivesThemaId = ErsteHilfe);
            return user;
        }

        /// <summary>
        /// Read anew on every access, so a loop sees the question that follows each nextFrage call.
        /// </summary>
        internal static Bueffeln.Dtos.Database.Frage Frage => TestApp.Invoke(() => Bueffeln.Model.FrageModel.CurrentFrageModel.FrageState.Frage);

        [Fact]
        public void Login_EmptyFieldAndWrongPasswordAnswered_ThenAccountTesterTopicsAndPurchasesTaken()
        {
            string user = NewUser();
            TestApp.Service.SetTester(user, true);
            TestApp.Service.AddAbo(user, ErsteHilfe);
            TestApp.Service.AddPurchase(user, Pilzkunde);
            GoToStartView();

            // Empty fields are rejected with a toast, while the wrong password below shows a
            // dialog that stays in the tree until OK is tapped.
            LoginForm("", "");
            Assert.Equal("Kein Benutzername angegeben!", Toast());
            LoginForm(user, "falsch");
            Assert.Contains("Der Benutzername oder das Kennwort ist falsch.", TestApp.Tree);
            TestApp.Tap("OK");

            LoginForm(user, "geheim1");
            Until(a => TestApp.ViewKey == "ThemenAuswahlView");
            var account = BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true);
            Assert.Equal(user, account.Username);
            Assert.True(account.IsLoggedIn);
            Assert.True(BueffelnHelper.GetSettings().IsTester);
            // The subscribed topic was downloaded during the login, and the purchase reached the
            // settings.
            Assert.True(BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(ErsteHilfe));
            Assert.Equal(Pilzkunde, BueffelnHelper.GetSettings().Vollversionen);
        }

        [Fact]
        public void Register_LocalChecksRejectTheFormUntilValid_ThenTheAccountExists()
        {
            // Named here rather than by NewUser, because this test registers through the form.
            string user = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GoToStartView();
            TestApp.Tap(T("LoginView_Registrieren"));
            void Form(string name, string email, string password, string repeat)
            {
                TestApp.Enter(T("RegisterView_User"), name);
                TestApp.Enter(T("RegisterView_Email"), email);
                TestApp.Enter(T("RegisterView_Password"), password);
                TestApp.Enter(T("RegisterView_Password1"), repeat);
                TestApp.Tap(T("RegisterView_Registrieren"));
            }

            // "abcd" has 4 characters and the message says it is 1 short, so 5 are needed.
            Form("abcd", user + "@example.org", "geheim1", "geheim1");
            Assert.Equal("Dieser Benutzername ist 1 Zeichen zu kurz!", Toast());
            Form(user, "keine-adresse", "geheim1", "geheim1");
            Assert.Equal("Diese E-Mail ist ungültig!", Toast());
            Form(user, user + "@example.org", "geheim1", "geheim2");
            Assert.Equal("Die eingegebenen Passwörter stimmen nicht überein!", Toast());
            Form(user, user + "@example.org", "geheim1", "geheim1");
            Assert.Equal("Bitte AGB´s akzeptieren!", Toast());
            // No toast has come from the service yet, and the login check confirms that no account
            // was made while the terms were unticked.
            Assert.StartsWith("Error: ", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, "geheim1").Result);

            // Ticks the check box addressed as CheckBox#2; after it, the same form goes through.
            TestApp.Tap("CheckBox#2");
            TestApp.Tap(T("RegisterView_Registrieren"));
            Until(a => a.Contains(T("RegisterView_NachRegistrierungTitel")));
            TestApp.Tap("OK");
            // After registering, the login view shows the new name already filled in.
            Assert.Contains("[" + T("LoginView_User") + "] " + user, TestApp.Tree);
            // Any answer that does not begin with "Error" counts as a working login.
            Assert.DoesNotMatch("^Error", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, "geheim1").Result);
        }

        [Fact]
        public void ForgotPassword_MailedPasswordLeadsToThePasswordChange_ThenLoggedIn()
        {
            string user = NewUser();
            GoToStartView();
            TestApp.Tap(T("LoginView_KennwortVergessen"));
            TestApp.Enter(T("PwVergessenView_Email"), user + "@example.org");
            TestApp.Tap(T("PwVergessenView_Senden"));
            Assert.Equal("Wurde versendet", Toast());
            // The service writes each mail as a file in its outbox whose name ends in "-" plus the
            // user name; Single fails if there is no such file or more than one.
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(TestApp.Folder, "webservice", "outbox"), "*-" + user + ".txt").Single());
            // The password is the run of non-space characters after "Kennwort lautet: ".
            string mailed = Regex.Match(mail, "Kennwort lautet: (\\S+)").Groups[1].Value;

            // The service wants the mailed password changed ("Error: Change").
            LoginForm(user, mailed);
            Assert.Contains("PasswortAendernView", TestApp.Tree);
            TestApp.Enter(T("PasswortAendernView_NeuesPasswort"), "geheim2");
            TestApp.Enter(T("PasswortAendernView_NeuesPasswortWiederholen"), "geheim2");
            // The overlay's button (its header shows the same text), after the login view's two.
            TestApp.Tap("RoundedButton#3");
            // Both conditions are needed: the topic view alone could already be set while the
            // overlay is still showing.
            Until(a => TestApp.ViewKey == "ThemenAuswahlView" && !a.Contains("PasswortAendernView"));
            Assert.Equal(user, BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true).Username);
            Assert.True(BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true).IsLoggedIn);
            // Once changed, the mailed password no longer logs in.
            Assert.StartsWith("Error: ", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, mailed).Result);
        }

        [Fact]
        public void Profile_ShowsAccountAndNews_ChangesEmailAndPassword_DeletesTheAccount()
        {
            string user = LoginErsteHilfe();
            TestApp.GoTo("ProfilView");
            // The name shows in quotes, and the news text comes from the service.
            Until(a => a.Contains("\"" + user + "\"") && a.Contains(user + "@example.org") && a.Contains("Neu im Katalog: Erste Hilfe und Pilzkunde."));

            TestApp.Tap(T("Profil_Aendern"));   // the second "Ändern", the e-mail's
            TestApp.Enter(T("EMailAendernView_EMail"), user + "@example.net");
            TestApp.Enter(T("EMailAendernView_Passwort"), "geheim1");
            TestApp.Tap("RoundedButton#1");   // its header shows the same text
            Until(a => a.Contains(T("EMailAendernView_Geaendert")));
            TestApp.Tap("OK");
            // The new address now works in place of the user name, with the old password.
            Assert.DoesNotMatch("^Error", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user + "@example.net", "geheim1").Result);

            TestApp.GoTo("ProfilView");
            TestApp.Tap("RoundedButton#1");   // the password's "Ändern"
            TestApp.Enter(T("PasswortAendernView_AltesPasswort"), "geheim1");
            TestApp.Enter(T("PasswortAendernView_NeuesPasswort"), "geheim2");
            TestApp.Enter(T("PasswortAendernView_NeuesPasswortWiederholen"), "geheim2");
            TestApp.Tap("RoundedButton#1");
            Until(a => a.Contains(T("PasswortAendernView_Geaendert")));
            TestApp.Tap("OK");
            // A password change logs the user out, so the new password is then tried through the
            // login form.
            Until(a => TestApp.ViewKey == "StartView");
            LoginForm(user, "geheim2");
            Until(a => TestApp.ViewKey == "ThemenAuswahlView");

            // A question of the subscribed topic is bookmarked first, so that the check after the
            // deletion shows the bookmarks were wiped.
            var gemerkt = BueffelnHelper.GetService<IFrageAccess>().GetFrage("eh-f1");
            BueffelnHelper.GetService<IGemerkteFrageAccess>().FrageMerken(gemerkt);
            TestApp.GoTo("ProfilView");
            TestApp.Tap(T("Löschen"));
            TestApp.Tap("OK");
            Until(a => TestApp.ViewKey == "StartView");
            Assert.StartsWith("Error: ", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, "geheim2").Result);
            Assert.False(BueffelnHelper.GetService<IGemerkteFrageAccess>().IsFrageGemerkt(gemerkt));
            // A toast shown by the deletion would otherwise still be on screen when the next test
            // starts.
            ToastGone();
        }

        [Fact]
        public void PasswordChange_ForgotPasswordOffline_ShowsTheSendErrorToast()
        {
            string user = LoginErsteHilfe();
            TestApp.GoTo("ProfilView");
            Until(a => a.Contains(user + "@example.org"));
            TestApp.Tap("RoundedButton#1");   // the password's "Ändern"
            // With the service stopped, the forgot-password request fails with a send error.
            TestApp.Service.Stop();
            try
            {
                // The e-mail cached by the profile is due again, so it is asked for offline.
                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("email_refreshInterval", DateTime.MinValue);
                TestApp.Tap(T("PasswortAendernView_PasswortVergessen"));
                Assert.Equal("Fehler beim Senden der E-Mail!", Toast());
            }
            finally
            {
                // In finally, so the service comes back on the same port and folder for later
                // tests even when an assertion fails.
                TestApp.Service.Start(8765, Path.Combine(TestApp.Folder, "webservice"));
            }
        }

        [Fact]
        public void WebSync_ProgressOfOneInstallReachesAFreshInstallOfTheSameUser()
        {
            string user = LoginErsteHilfe();
            // The sync view shows the signed-in account and syncs.
            TestApp.GoTo("WebSyncView");
            Assert.Contains("\"" + user + "\"", TestApp.Tree);
            TestApp.Tap(T("synchronisieren"));
            Until(a => a.Contains(T("MsgWebSync_SyncErfolgreich")));
            TestApp.Tap("OK");

            TestApp.GoTo("LernenView");
            TestApp.Tap("Alles lernen");
            // Answers the first question that has no gap (its right answers' ids fill none) right and goes on, then bookmarks the next question with theory and reads its theory.
            while (Frage.Fragentyp == FragenTyp.Input)
                TestApp.Web("nextFrage", Frage.obj_id + "_");
            var beantwortet = Frage;
            // Joins the ids of the right answers, each followed by ";", so that ids a1 and a2
            // become "a1;a2;", and the calls below send "questionId_a1;a2;".
            string antworten = string.Concat(TestApp.Invoke(() => Bueffeln.Model.FrageModel.CurrentFrageModel.FrageState.Antworten).Where(a => a.IsKorrekt).Select(a => a.obj_id + ";"));
            TestApp.Web("saveUserInputAction", beantwortet.obj_id + "_" + antworten);
            TestApp.Web("resolveAction", beantwortet.obj_id + "_" + antworten);
            // Moves on at least once, so the bookmarked question is never the one just answered.
            do
                TestApp.Web("nextFrage", Frage.obj_id + "_");
            while (string.IsNullOrEmpty(Frage.theorie_id));
            var gemerkt = Frage;
            TestApp.Web("frageMerkenAction", gemerkt.obj_id + "_");
            TestApp.Web("openTheorie", gemerkt.obj_id + "_");

            TestApp.GoTo("ProfilView");
            TestApp.Tap(T("Profil_Synchronisieren"));
            Until(a => a.Contains("Der Lernstand wurde erfolgreich synchronisiert."));
            TestApp.Tap("OK");
            // The logout wipes this install's progress and bookmarks.
            TestApp.Tap(T("Profil_Abmelden"));
            Until(a => TestApp.ViewKey == "StartView");
            // After the logout this install holds no scores, theory reads or bookmarks, so the
            // rows checked below can only have come from the service.
            Assert.Empty(BueffelnHelper.GetService<IScoreAccess>().GetAllScores(beantwortet.obj_id));
            Assert.Empty(BueffelnHelper.GetService<ITheorieScoreAccess>().GetTheorieScores(ErsteHilfe));
            Assert.False(BueffelnHelper.GetService<IGemerkteFrageAccess>().IsFrageGemerkt(gemerkt));
            ToastGone();

            // A second install (its own app folder, the host in its own process) logs in: the subscribed topic comes with the progress.
            string folder = Path.Combine(TestApp.Folder, Guid.NewGuid().ToString("N"));
            // The second install logs in through its own form, using a script of enter, tap and
            // quit lines.
            StartTests.RunHost(folder, "enter \"" + T("LoginView_User") + "\" " + user + "\nenter \"" + T("LoginView_Password") + "\" geheim1\ntap " + T("RegisterView_HierEinloggen") + "\nquit\n");
            // Opens the second install's database under the file name the config gives.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(folder, BueffelnHelper.Config().GetDbName())))
            {
                // Exactly one row with score 1 shows that the right answer was carried over once.
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Scores WHERE frage_id = ? AND score = 1", beantwortet.obj_id));
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM GemerkteFrage WHERE frage_id = ? AND IsGemerkt = 1", gemerkt.obj_id));
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM TheorieScore WHERE theorie_id = ?", gemerkt.theorie_id));
            }
        }
    }
}

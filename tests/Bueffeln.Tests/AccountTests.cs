using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// Jobs 2-6: login, register, forgot password, profile and web sync, worked through the start
    /// view, the profile and the sync view against the study service (TestApp.Service).
    /// </summary>
    public class AccountTests
    {
        const string ErsteHilfe = "17f86ce2-063f-4873-a998-f1d22766eb89";
        const string Pilzkunde = "83258409-9add-495d-b50d-197e70861a60";

        public AccountTests()
        {
            TestApp.Start();
        }

        static string T(string key) => BueffelnHelper.Translate(key);

        /// <summary>An account of its own for the test, created through the app's client.</summary>
        static string NewUser(string password = "geheim1")
        {
            string user = "acc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal("ok", BueffelnHelper.GetService<IWebServiceAccess>().RegisterUser(user, user + "@example.org", password, "0").Result);
            return user;
        }

        /// <summary>Waits until the tree shows what the app does in the background.</summary>
        static string Until(Func<string, bool> shown)
        {
            string tree = TestApp.Tree;
            for (var end = DateTime.UtcNow.AddSeconds(20); !shown(tree) && DateTime.UtcNow < end; tree = TestApp.Tree)
            {
                Thread.Sleep(50);
                TestApp.WaitIdle();
            }
            Assert.True(shown(tree), tree);
            return tree;
        }

        /// <summary>The text of the toast the app shows next; waits until it is gone again (a shown toast hides the next).</summary>
        static string Toast()
        {
            string text = Regex.Match(Until(a => a.Contains("  Toast")), "  Toast\\s+Label \"([^\"]*)\"").Groups[1].Value;
            Until(a => !a.Contains("  Toast"));
            return text;
        }

        static void LoginForm(string user, string password)
        {
            TestApp.Enter(T("LoginView_User"), user);
            TestApp.Enter(T("LoginView_Password"), password);
            TestApp.Tap(T("RegisterView_HierEinloggen"));
        }

        [Fact]
        public void Login_EmptyFieldAndWrongPasswordAnswered_ThenAccountTesterTopicsAndPurchasesTaken()
        {
            string user = NewUser();
            TestApp.Service.SetTester(user, true);
            TestApp.Service.AddAbo(user, ErsteHilfe);
            TestApp.Service.AddPurchase(user, Pilzkunde);
            TestApp.GoTo("StartView");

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
            Assert.True(BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(ErsteHilfe));
            Assert.Equal(Pilzkunde, BueffelnHelper.GetSettings().Vollversionen);
        }

        [Fact]
        public void Register_LocalChecksRejectTheFormUntilValid_ThenTheAccountExists()
        {
            string user = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            TestApp.GoTo("StartView");
            TestApp.Tap(T("LoginView_Registrieren"));
            void Form(string name, string email, string password, string repeat)
            {
                TestApp.Enter(T("RegisterView_User"), name);
                TestApp.Enter(T("RegisterView_Email"), email);
                TestApp.Enter(T("RegisterView_Password"), password);
                TestApp.Enter(T("RegisterView_Password1"), repeat);
                TestApp.Tap(T("RegisterView_Registrieren"));
            }

            Form("abcd", user + "@example.org", "geheim1", "geheim1");
            Assert.Equal("Dieser Benutzername ist 1 Zeichen zu kurz!", Toast());
            Form(user, "keine-adresse", "geheim1", "geheim1");
            Assert.Equal("Diese E-Mail ist ungültig!", Toast());
            Form(user, user + "@example.org", "geheim1", "geheim2");
            Assert.Equal("Die eingegebenen Passwörter stimmen nicht überein!", Toast());
            Form(user, user + "@example.org", "geheim1", "geheim1");
            Assert.Equal("Bitte AGB´s akzeptieren!", Toast());
            Assert.StartsWith("Error: ", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, "geheim1").Result);

            TestApp.Tap("CheckBox#2");
            TestApp.Tap(T("RegisterView_Registrieren"));
            Until(a => a.Contains(T("RegisterView_NachRegistrierungTitel")));
            TestApp.Tap("OK");
            Assert.Contains("[" + T("LoginView_User") + "] " + user, TestApp.Tree);
            Assert.DoesNotMatch("^Error", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, "geheim1").Result);
        }

        [Fact]
        public void ForgotPassword_MailedPasswordLeadsToThePasswordChange_ThenLoggedIn()
        {
            string user = NewUser();
            TestApp.GoTo("StartView");
            TestApp.Tap(T("LoginView_KennwortVergessen"));
            TestApp.Enter(T("PwVergessenView_Email"), user + "@example.org");
            TestApp.Tap(T("PwVergessenView_Senden"));
            Assert.Equal("Wurde versendet", Toast());
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(TestApp.Folder, "webservice", "outbox"), "*-" + user + ".txt").Single());
            string mailed = Regex.Match(mail, "Kennwort lautet: (\\S+)").Groups[1].Value;

            // The service wants the mailed password changed ("Error: Change").
            LoginForm(user, mailed);
            Assert.Contains("PasswortAendernView", TestApp.Tree);
            TestApp.Enter(T("PasswortAendernView_NeuesPasswort"), "geheim2");
            TestApp.Enter(T("PasswortAendernView_NeuesPasswortWiederholen"), "geheim2");
            // The overlay's button (its header shows the same text), after the login view's two.
            TestApp.Tap("RoundedButton#3");
            Until(a => TestApp.ViewKey == "ThemenAuswahlView" && !a.Contains("PasswortAendernView"));
            Assert.Equal(user, BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true).Username);
            Assert.True(BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true).IsLoggedIn);
            Assert.StartsWith("Error: ", BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(user, mailed).Result);
        }
    }
}

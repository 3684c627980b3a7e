using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The news box, ads and crash reports against the study service.
    /// </summary>
    public class NewsWerbungFehlerTests
    {
        public NewsWerbungFehlerTests()
        {
            TestApp.Start();
        }

        /// <summary>The app comes back after more than the two hours between news and update checks.</summary>
        static void ResumeLater()
        {
            TestApp.Invoke(() => BueffelnHelper.GetSettings().LastUpdateCheck = DateTime.Now.AddHours(-3));
            TestApp.Invoke(() => Xamarin.Forms.Application.Current.SendResume());
            TestApp.WaitIdle();
        }

        [Fact]
        public void NewsBox_ShownOncePerNewsNumber()
        {
            AccountTests.LoginErsteHilfe();
            string nr = (100 + DateTime.UtcNow.Ticks % 1000000).ToString();
            TestApp.Service.SetRow("", "News|" + nr + "|01.04.2025|Neue Fragen zur Wundversorgung.|https://www.studyservice.example/news/" + nr + "|Wunden||");
            try
            {
                ResumeLater();
                string tree = AccountTests.Until(a => a.Contains("Neue Fragen zur Wundversorgung."));
                Assert.Contains("Button \"OK\" (disabled)", tree);
                TestApp.Tap("CheckBox#1");
                TestApp.Tap("OK");
                AccountTests.Until(a => !a.Contains("NewsBoxOverlay"));

                ResumeLater();
                Thread.Sleep(2000);
                Assert.DoesNotContain("NewsBoxOverlay", TestApp.Tree);
            }
            finally
            {
                TestApp.Service.DeleteRow("", "News", nr);
            }
        }

        [Fact]
        public void Werbung_FreeTopicWithoutFullVersionShowsAnAdEveryThirdQuestion()
        {
            // The free topic Erste Hilfe (not bought) shows an ad every WerbungIntervall = 3 questions; the links load with the news check.
            AccountTests.LoginErsteHilfe();
            ResumeLater();
            AccountTests.Until(a => BueffelnHelper.GetService<IWerbelinksAccess>().GetWerbelink(BueffelnHelper.GetService<IThemaAccess>().GetThema().Gebiet_id).Count == 2);
            if (TestApp.Tree.Contains("NewsBoxOverlay"))
            {
                TestApp.Tap("CheckBox#1");
                TestApp.Tap("OK");
            }
            TestApp.GoTo("LernenView");
            // The free topic's sub-chapters carry no cart either.
            TestApp.Tap("Wunden");
            Assert.DoesNotContain("ic_shoppingcart", TestApp.Tree);
            TestApp.Tap("Alles lernen");
            // The ad comes up from a background task, shortly after the question turned.
            Func<bool> next = () =>
            {
                TestApp.Web("nextFrage", AccountTests.Frage.obj_id + "_");
                for (var end = DateTime.UtcNow.AddSeconds(1.5); DateTime.UtcNow < end; Thread.Sleep(50))
                    if (TestApp.Tree.Contains("WerbungOverlay"))
                        return true;
                return false;
            };
            Action schliessen = () =>
            {
                TestApp.Tap("Controls.CloseButton_onlyblack.png");
                AccountTests.Until(a => !a.Contains("WerbungOverlay"));
            };
            // The count goes on from earlier questions of the topic: up to the next ad, then three more.
            for (int i = 0; i < 3 && !next(); i++)
            {
            }
            schliessen();
            Assert.False(next());
            Assert.False(next());
            Assert.True(next());
            string tree = TestApp.Tree;
            Assert.Contains(BueffelnHelper.Translate("Werbung_BuyFullVersion"), tree);
            Assert.Matches("https://www.studyservice.example/shop/(verbandkasten|rettungsdecke)", TestApp.Invoke(() => Bueffeln.Overlays.WerbungOverlay.Link));
            schliessen();
        }

        [Fact]
        public void Absturzbericht_ByMailOrToTheServiceAsTheUserChooses()
        {
            // An error the app hands to ExceptionHandler asks the user (UnhandledExceptionHelper's message box).
            string outbox = Path.Combine(TestApp.AppFolder, "outbox"), errors = Path.Combine(TestApp.Folder, "webservice", "errors");
            int mails = Directory.Exists(outbox) ? Directory.GetDirectories(outbox).Length : 0;
            TestApp.Invoke(() => ExceptionHandler.HandleException(new InvalidOperationException("Testfehler eins"), "Beim Lernen"));
            AccountTests.Until(a => a.Contains(BueffelnHelper.Translate("MsgException_Fehler") + "Beim Lernen"));
            TestApp.Tap(BueffelnHelper.Translate("FehlerMelden"));
            AccountTests.Until(a => Directory.Exists(outbox) && Directory.GetDirectories(outbox).Length == mails + 1);
            Assert.Contains("Testfehler eins", string.Concat(Directory.GetDirectories(outbox).Select(a => File.ReadAllText(Path.Combine(a, "mail.txt")))));

            TestApp.Invoke(() => ExceptionHandler.HandleException(new InvalidOperationException("Testfehler zwei"), "Beim Lernen"));
            AccountTests.Until(a => a.Contains(BueffelnHelper.Translate("MsgException_Fehler") + "Beim Lernen"));
            TestApp.Tap(BueffelnHelper.Translate("ok"));
            AccountTests.Until(a => Directory.Exists(errors) && Directory.GetFiles(errors).Any(b => File.ReadAllText(b).Contains("Testfehler zwei")));
        }
    }
}

using System.Linq;
using SQLite;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The multi-area container ObdaRex, joined by the entries of its Override.xml for the area
    /// (Gebiet_id) of the configuration thema.
    /// </summary>
    public class ObdaRexTests
    {
        const string ErsteHilfe = "17f86ce2-063f-4873-a998-f1d22766eb89";
        const string Pilzkunde = "83258409-9add-495d-b50d-197e70861a60";

        public ObdaRexTests()
        {
            TestApp.Start();
            // The service's topic Pilzkunde is new to this device, as before other tests took it in.
            BueffelnHelper.GetService<IThemaAccess>().DeleteFragenkatalog(Pilzkunde, true);
            using (var db = new SQLiteConnection(BueffelnHelper.GetService<ISQLite>().GetLocation()))
                db.Execute("DELETE FROM Thema WHERE obj_id = ?", Pilzkunde);
        }

        static void ConfigurationThema(string themaId) => TestApp.Invoke(() => BueffelnHelper.Config().ChangeConfigurationThema(themaId));

        static bool Shows(string text) => TestApp.Tree.Contains("\"" + text + "\"");

        [Fact]
        public void ObdaRex_AreaOfTheTopicBringsCarouselTopicsByAreaDeleteAndItsConfigAndTexts()
        {
            string before = BueffelnHelper.Config().ConfigurationThema?.obj_id, aktiv = BueffelnHelper.GetSettings().AktivesThemaId;
            try
            {
                // Last worked on: the plain topic, whose area Override.xml does not name.
                ConfigurationThema("T-ALLGEMEIN");
                TestApp.Login("obdarex", "geheim123");
                TestApp.GoTo("ThemenAuswahlView");
                TestApp.WaitFor(() => Shows("Erste Hilfe"));
                Assert.Contains("ThemenAuswahlElement", TestApp.Tree);

                // A topic of the service's area "Freizeit und Natur", downloaded from its info box.
                string laden = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen"), lernen = BueffelnHelper.Translate("Lernen");
                TestApp.Tap("Erste Hilfe");
                TestApp.WaitFor(() => TestApp.Unlocked(laden) || TestApp.Unlocked(lernen));
                if (Shows(laden))
                    TestApp.Tap(laden);
                TestApp.WaitFor(() => TestApp.Unlocked(lernen) && BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(ErsteHilfe));
                TestApp.Tap(lernen);

                // Its area's entries: the values read per thema, the views; forced reads keep the base.
                Assert.Equal("FREIZEIT2025", BueffelnHelper.Config().GetGutscheincode());
                Assert.Equal("BUEFFELN2024", BueffelnHelper.Config().GetConfigNodeValue("Gutscheincode"));
                Assert.Equal("Bueffeln.Views.LernenView", BueffelnHelper.Config().GetPluginViewAttribute("LernenView", ""));

                // The topics grouped by area, once the new topics of the service are taken in.
                TestApp.GoTo("ThemenAuswahlView");
                TestApp.WaitFor(() => Shows(BueffelnHelper.Translate("ThemenAuswahlView_NeueThemenGefunden")));
                Assert.Contains("AccordionListView", TestApp.Tree);
                TestApp.Tap(BueffelnHelper.Translate("ja"));
                TestApp.WaitFor(() => Shows("Freizeit und Natur"));
                TestApp.Tap("Freizeit und Natur");
                Assert.True(Shows("Pilzkunde"));

                // Deleting the downloaded topic's content.
                TestApp.Tap("Controls.sachgebiet_close.png");
                TestApp.Tap(BueffelnHelper.Translate("ja"));
                TestApp.WaitFor(() => !BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(ErsteHilfe) && !Shows("Controls.sachgebiet_close.png"));

                TestApp.GoTo("GutscheinView");
                Assert.True(Shows("FREIZEIT2025"));

                // The start view: the welcome carousel, ending on the login.
                TestApp.GoTo("StartView");
                Assert.Contains("FlipView", TestApp.Tree);
                // A short drag that is let go: the pages go back to their places.
                var flip = TestApp.Find<Bueffeln.Controls.FlipView>();
                var pan = (Xamarin.Forms.IPanGestureController)flip.GestureRecognizers.OfType<Xamarin.Forms.PanGestureRecognizer>().Single();
                TestApp.Invoke(() => { pan.SendPanStarted(flip, 1); pan.SendPan(flip, -30, 0, 1); pan.SendPanCompleted(flip, 1); });
                TestApp.WaitFor(() => TestApp.Invoke(() => flip.Views[0].TranslationX) == 0, "first page back in place", 5);
                Assert.True(Shows(BueffelnHelper.Translate("StartView_Probelernen")));
                Assert.Contains(BueffelnHelper.Translate("LoginView_User"), TestApp.Tree);

                // A topic chosen in the area list is the one learnt.
                TestApp.GoTo("ThemenAuswahlView");
                TestApp.Tap("Allgemeinwissen");
                TestApp.Tap("Flaggen");
                TestApp.WaitFor(() => TestApp.ViewKey == "LernenView" && TestApp.Tree.Contains("FL-1."));
                Assert.Equal("T-FLAGGEN", BueffelnHelper.GetSettings().AktivesThemaId);

                // The Jagdschein area takes its texts from the Jagdscheine extension, other areas from the app.
                ConfigurationThema("T-TIERSPUREN");
                Assert.Equal("Alle ansehen", BueffelnHelper.Translate("FragenListView"));
                ConfigurationThema("T-ALLGEMEIN");
                Assert.Equal("Übersicht", BueffelnHelper.Translate("FragenListView"));
            }
            finally
            {
                BueffelnHelper.GetSettings().AktivesThemaId = aktiv;
                ConfigurationThema(before);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Host;
using Bueffeln.Platform;
using Xamarin.Forms;
using Xunit;
using Landeshundegesetz = Bueffeln.Extensions.Landeshundegesetz;
using ZenvaLor = Bueffeln.Extensions.ZenvaLor;

namespace Bueffeln.Tests
{
    /// <summary>
    /// Jagdscheine, Landeshundegesetz, ZenvaLor Fahrtbereiche and Taschenrechner: the topic is chosen
    /// in "Meine Gebiete", then its views are used.
    /// </summary>
    public class ExtensionATests : System.IDisposable
    {
        readonly string aktivesThemaVorher;

        public ExtensionATests()
        {
            TestApp.Start();
            // "Meine Gebiete" syncs the areas of an account, so the user is logged in.
            if (string.IsNullOrEmpty(BueffelnHelper.GetSettings().WebSyncToken))
                TestApp.Login("erweiterungen", "geheim1");
            aktivesThemaVorher = BueffelnHelper.GetSettings().AktivesThemaId;
        }

        /// <summary>The other tests find the topic that was active before.</summary>
        public void Dispose()
        {
            if (!string.IsNullOrEmpty(aktivesThemaVorher))
                BueffelnHelper.GetSettings().AktivesThemaId = aktivesThemaVorher;
        }

        /// <summary>Makes the topic the active one in "Meine Gebiete" (a topic of the other list is added first) and opens its learning view.</summary>
        static void Thema(string bezeichnung)
        {
            TestApp.GoTo("MeineGebieteView");
            TestApp.Tap(bezeichnung);
            TestApp.Tap(bezeichnung);
            Assert.Equal(bezeichnung, BueffelnHelper.GetService<IThemaAccess>().GetThema().Bezeichnung);
            TestApp.GoTo("LernenView");
        }

        static string Rechner => TestApp.Tree.Substring(TestApp.Tree.IndexOf("TaschenrechnerView"));

        static IEnumerable<Element> Elemente(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Elemente));

        [Fact]
        public void Jagdscheine_LernmodusListeDetailTonUndHinweis()
        {
            Thema("Tierspuren");
            BueffelnHelper.GetDbSettings().Lernalgorithmus = Lernalgorithmus.Schnell;
            // The footer switches to order learning after the reset prompt (the extension's own text).
            TestApp.Tap("In Katalogreihenfolge lernen");
            Assert.Contains("Soll der Lernmodus gewechselt und dein Lernstand dabei zurückgesetzt werden?", TestApp.Tree);
            TestApp.Tap("Ja");
            Assert.Equal(Lernalgorithmus.SQ8_Reihe, BueffelnHelper.GetDbSettings().Lernalgorithmus);
            // Back to the learning system: the mode chosen before comes back.
            TestApp.Tap("Mit dem Büffeln-Lernsystem lernen");
            TestApp.Tap("Ja");
            Assert.Equal(Lernalgorithmus.Schnell, BueffelnHelper.GetDbSettings().Lernalgorithmus);

            // The tiles list the answers without their picture markers; a free tile opens the detail
            // view, with each marker's picture in its place and a marker without one as text.
            void Antworttext(string text)
            {
                using (var db = new SQLite.SQLiteConnection(BueffelnHelper.GetService<ISQLite>().GetLocation()))
                    db.Execute("UPDATE Antwort SET Antworttext = ? WHERE obj_id = 'F-TIER-1-1'", text);
            }
            Antworttext("#Vulpes vulpes# Rotfuchs #Fuchs#");
            try
            {
                TestApp.Tap("Alle Tierspuren ansehen");
                Assert.Equal("FragenListView", TestApp.ViewKey);
                Assert.Contains("\"Rotfuchs\"", TestApp.Tree);
                TestApp.Tap("Rotfuchs");
                Assert.Contains("FrageDetailView", TestApp.Tree);
                var detail = TestApp.Invoke(() => Elemente(Phone.App.MainPage).OfType<HybridWebView>().Last().Html);
                Assert.Contains("alt='Vulpes vulpes'", detail);
                Assert.Contains("#Fuchs#", detail);
            }
            finally
            {
                Antworttext("Rotfuchs #Vulpes vulpes#");
            }
            TestApp.Back();

            // A signal tile plays its sound.
            Thema("Jagdsignale");
            TestApp.Tap("Alle Jagdsignale anhören");
            int events = PlatformInit.Events.Count;
            TestApp.Tap("Begrüßung");
            Assert.Contains("play sound (44 bytes)", PlatformInit.Events.Skip(events));

            // The hint of a question shows as HTML.
            TestApp.GoTo("LernenView");
            TestApp.Tap("Alles lernen");
            TestApp.Web("openHinweisBox", "F-SIG-1_");
            var hinweis = TestApp.Invoke(() => Elemente(Phone.App.MainPage).OfType<HybridWebView>().Last().Html);
            Assert.Contains("<b>Begrüßung</b> eröffnet", hinweis);
            TestApp.Tap("OK");
        }

        [Fact]
        public void Landeshundegesetz_KapitelauswahlUndProbeanteil()
        {
            Thema("Landeshundegesetz");
            Assert.Contains("round(0.05 * count(*))", BueffelnHelper.GetService<IFrageHandler>().GetFragenLimit());

            TestApp.GoTo("SettingsView");
            TestApp.Tap("Kapitelauswahl");
            // One check box per chapter; clearing every chapter leaves the first one in the filter.
            var kapitel = BueffelnHelper.GetService<IKapitelAccess>().GetFullKapitelList();
            Assert.All(kapitel, k => Assert.Contains("\"" + k.Bezeichnung + "\"", TestApp.Tree));
            foreach (var k in kapitel.Where(k => Landeshundegesetz.Logic.KapitelFilterHandler.GetKapitelIds().Contains(k.obj_id)).ToList())
                TestApp.Tap(k.Bezeichnung);
            Assert.Empty(Landeshundegesetz.Logic.KapitelFilterHandler.GetKapitelIds());
            Assert.Equal(new[] { "Rechtliche Grundlagen" }, BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Select(a => a.Bezeichnung));

            TestApp.Tap("Verhalten des Hundes");
            Assert.Equal(new[] { "Rechtliche Grundlagen", "Verhalten des Hundes" }, BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Select(a => a.Bezeichnung));
        }

        [Fact]
        public void ZenvaLorFahrtbereiche_ModulfilterUndPruefungsthemen()
        {
            Thema("Fahrtbereich 1");
            Assert.Equal(new[] { "Basisfragen" }, BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Select(a => a.Bezeichnung));

            TestApp.GoTo("SettingsView");
            TestApp.Tap("Kapitelauswahl");
            TestApp.Tap("Modul Segelyacht");
            Assert.Equal(new[] { "Basisfragen", "Modul Segeln" }, BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Select(a => a.Bezeichnung));

            TestApp.GoTo("PruefungsModusView");
            Assert.Contains("Prüfungsthemen: Fahrtbereich 1 mit Modul Segeln", TestApp.Tree);

            // The topic page of the other area, opened for it, shows and saves that area's modules.
            try
            {
                CalledFromConnector.SetCalledFrom("ThemaView", CalledFrom.AdminView);
                ThemaViewConnector.ThemaId = ZenvaLor.Fahrtbereiche.Constants.FB2;
                TestApp.GoTo("ThemaView");
                TestApp.Tap("Kapitelauswahl");
                TestApp.Tap("Modul Segelyacht");
                TestApp.WaitFor(() => BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("ModulSegelnFB2"), "module of the area shown");
                Assert.Equal(new[] { "Basisfragen", "Modul Segeln" }, BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Select(a => a.Bezeichnung));
            }
            finally
            {
                CalledFromConnector.SetCalledFrom("ThemaView", CalledFrom.Aktuell);
            }
        }

        [Fact]
        public void Taschenrechner_AusDemFragenkopf()
        {
            Thema("Allgemeinwissen");
            TestApp.Tap("Alles lernen");
            var html = TestApp.Invoke(() => Elemente(Phone.App.MainPage).OfType<HybridWebView>().First().Html);
            Assert.Contains("animateElementInvokeCSCode(this, 'callExtensionMethod', 'taschenrechner');", html);

            TestApp.Web("callExtensionMethod", "taschenrechner");
            Assert.Contains("TaschenrechnerView", TestApp.Tree);
            foreach (var taste in new[] { "C", "( )", "2", "+", "3", "( )", "×", "4", "=" })
                TestApp.Tap(taste);
            Assert.Contains("\"= 20\"", TestApp.Tree);
            foreach (var taste in new[] { "C", "5", "+", "=" })
                TestApp.Tap(taste);
            Assert.Contains("\"= Ungültige Formel\"", TestApp.Tree);
            TestApp.Tap("←");
            Assert.Contains("Label \"5\"", Rechner);
            TestApp.Tap("C");
            Assert.DoesNotContain("Label \"5\"", Rechner);
            TestApp.Back();
        }
    }
}

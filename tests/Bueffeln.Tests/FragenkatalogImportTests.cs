/*
 * Builds a gzip catalogue file with one pipe-separated row per row type, unpacks it through the
 * app's gzip handler and imports it twice through the catalogue update handler: first only
 * parsing, then writing into the app's SQLite database. Each table's highest rowid is recorded
 * first, so only rows added by the import are counted. The finally block deletes those rows and
 * closes the connection, leaving the catalogue as it was for later tests.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bueffeln.Shared;
using SQLite;
using Xunit;

namespace Bueffeln.Tests
{
    public class FragenkatalogImportTests
    {
        public FragenkatalogImportTests()
        {
            TestApp.Start();
        }

        /// <summary>
        /// Text columns of a row hold Base64 of the UTF-8 text, e.g. "B" becomes "Qg==".
        /// </summary>
        static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task DownloadedCatalogueFileImportsEveryRowTypeOnlyWhenAskedTo()
        {
            // The app's database holds the catalogue: rows are counted above the last row before the import.
            string[] tables = { "Thema", "Kapitel", "Unterkapitel", "Frage", "Antwort", "AntwortAuswahl", "Bild", "Datei", "Video", "Legal", "Theorie", "TheorieKapitel", "TheorieUnterkapitel", "Gebiet", "Mandant" };
            var db = new SQLiteConnection(BueffelnHelper.GetService<ISQLite>().GetLocation());
            // IFNULL turns an empty table's missing maximum into 0, so every row of that table
            // counts as new.
            var lastRow = tables.ToDictionary(table => table, table => db.ExecuteScalar<long>("SELECT IFNULL(MAX(rowid), 0) FROM " + table));
            // Gives one "Table=n" entry per table, joined by spaces, so each assertion compares
            // all fifteen counts as a single string.
            string Imported() => string.Join(" ", tables.Select(table => table + "=" + db.ExecuteScalar<int>("SELECT COUNT(*) FROM " + table + " WHERE rowid > ?", lastRow[table])));

            // Binary columns take these three bytes as Base64 content.
            string png = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            string[] rows =
            {
                $"Thema|t1|{B64("Prüfung")}|{B64("B")}|{B64("")}|{B64("")}|{B64("")}|{B64("s@x")}|True|60|False|30|25|80|{B64("")}|{B64("iap")}|01.02.2024 10:00:00|{B64("")}|g1|m1|True|0|0",
                $"Kapitel|k1|1|{B64("Kapitel 1")}|True|True|10|8|False|False|True|",
                $"Unterkapitel|u1|k1|1|{B64("UK")}|False",
                $"Frage|f1|t1|k1|u1|1|{B64("Wie heißt?")}||||{B64("H")}|||False|1|False|False|{B64("1.1")}|0|0|th1",
                $"Antwort|a1|f1|1|{B64("Antwort")}|||True|{B64("")}",
                $"AntwortAuswahl|aa1|a1|1|1|{B64("Wahl")}|{B64("")}",
                $"Bild|b1|f1|||image/png|b.png|||{png}|",
                $"Datei|d1|f1|||application/pdf|d.pdf|{png}|",
                $"Video|v1|f1||vd1||video/mp4|v.mp4|240|320|{png}|vb1||image/png|v.png|||{png}|",
                $"Legal|l1|AGB|01.01.2024 00:00:00|{B64("Text")}",
                $"AppIcon|i1|t1|||image/png|i.png|||{png}",
                $"Theorie|th1|t1|tk1|tu1|1|{B64("Theorie")}|{B64("Text")}",
                $"TheorieKapitel|tk1|1|{B64("TK")}|False|True",
                $"TheorieUnterkapitel|tu1|tk1|1|{B64("TU")}",
                $"Gebiet|g1|{B64("Gebiet")}|i1",
                $"Mandant|m1|{B64("Mandant")}|i1",
            };
            string zip = Path.Combine(TestApp.Folder, "t1.zip");
            // Disposing the GZipStream also closes the file, so the gzip footer is written before
            // Unzip reads the file.
            using (var gzip = new GZipStream(File.Create(zip), CompressionLevel.Optimal))
            {
                // The trailing newline ends the last row like all the others.
                gzip.Write(Encoding.UTF8.GetBytes(string.Join("\n", rows) + "\n"));
            }
            string unzipped = BueffelnHelper.GetService<IGZipFileHandler>().Unzip(zip);
            var handler = BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>();

            // Without addToDatabase the objects come back (a video row gives video, file and
            // preview image) and nothing is written.
            var objects = await handler.DownloadDatabase_ImportDataAsync("t1", unzipped);
            // Sixteen rows give eighteen objects.
            Assert.Equal(rows.Length + 2, objects.Count);
            Assert.Equal("Prüfung", objects.OfType<Dtos.Database.Thema>().Single().Bezeichnung);
            Assert.Equal("Thema=0 Kapitel=0 Unterkapitel=0 Frage=0 Antwort=0 AntwortAuswahl=0 Bild=0 Datei=0 Video=0 Legal=0 Theorie=0 TheorieKapitel=0 TheorieUnterkapitel=0 Gebiet=0 Mandant=0", Imported());

            double lastPercent = 0;
            // The callback keeps only the latest reported percentage, so the assertion checks that
            // the import ends at 100.
            await handler.DownloadDatabase_ImportDataAsync("t1", unzipped, true, (percent, text) => lastPercent = percent);
            Assert.Equal(100, lastPercent);

            try
            {
                // Bild counts three and Datei two: the video's preview image and video file are
                // stored there too, and the AppIcon row, whose table is not in the list, accounts
                // for the third picture.
                Assert.Equal("Thema=1 Kapitel=1 Unterkapitel=1 Frage=1 Antwort=1 AntwortAuswahl=1 Bild=3 Datei=2 Video=1 Legal=1 Theorie=1 TheorieKapitel=1 TheorieUnterkapitel=1 Gebiet=1 Mandant=1", Imported());
                // The row's day.month.year timestamp is stored in year-month-day order.
                Assert.Equal("2024-02-01 10:00:00", db.ExecuteScalar<string>("SELECT LastUpdate FROM Thema WHERE obj_id = 't1'"));
                Assert.Equal("Wie heißt?", db.ExecuteScalar<string>("SELECT Fragentext FROM Frage WHERE obj_id = 'f1'"));
            }
            finally
            {
                // The imported topic leaves the app's catalogue again.
                foreach (var table in tables)
                    db.Execute("DELETE FROM " + table + " WHERE rowid > ?", lastRow[table]);
                // The deletes run in finally, so an assertion that fails above still leaves the
                // database without the imported topic.
                db.Dispose();
            }
        }
    }
}

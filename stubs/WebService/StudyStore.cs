// Stands in for the study service's database: accounts, learning progress per account and topic,
// and the topic catalogue with its change log (seeded from seed.txt), kept as store.json in the
// data folder, plus the gzip catalogue files the service hands out for download.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Bueffeln.WebService
{
    public class StudyStore
    {
        public class Konto
        {
            public string Id, Name, Email, Kennwort, Mandant;
            public bool IsTester, Newsletter;
            // Set by a password reset: the mailed password only leads to the password change.
            public bool MussAendern;
            public List<string> Abos = new List<string>(), Kaeufe = new List<string>();
        }

        /// <summary>
        /// One catalogue row in the seed's plain form. Aenderung is N, E or D (deleted rows stay for
        /// the change log).
        /// </summary>
        public class Zeile
        {
            public string Thema, Typ, Id, Text, Aenderung;
            public DateTime Geaendert;
        }

        public class Score
        {
            public string Frage, Wert;
            public int Zeit;
            public DateTime Empfangen;
        }

        public class Merk
        {
            public bool IsGemerkt;
            public int SaveTime;
        }

        public class Lernstand
        {
            public List<Score> Scores = new List<Score>();
            public Dictionary<string, Merk> Gemerkt = new Dictionary<string, Merk>();
            public DateTime ResetDatum = new DateTime(2000, 1, 1);
            public Dictionary<string, int> Theorie = new Dictionary<string, int>();
        }

        public class Daten
        {
            public List<Konto> Konten = new List<Konto>();
            public Dictionary<string, string> Tokens = new Dictionary<string, string>();
            public List<Zeile> Zeilen = new List<Zeile>();
            public Dictionary<string, Lernstand> Lernstaende = new Dictionary<string, Lernstand>();
        }

        // Fields the service sends as Base64 of UTF-8, per row type (ConvertToObject decodes them).
        static readonly Dictionary<string, int[]> Base64Felder = new Dictionary<string, int[]>
        {
            ["Thema"] = new[] { 2, 3, 4, 5, 6, 7, 14, 15, 17 },
            ["Kapitel"] = new[] { 3 },
            ["Unterkapitel"] = new[] { 4 },
            ["Frage"] = new[] { 6, 10, 17 },
            ["Antwort"] = new[] { 4, 6, 8 },
            ["AntwortAuswahl"] = new[] { 5, 6 },
            ["Legal"] = new[] { 4 },
            ["Theorie"] = new[] { 6, 7 },
            ["TheorieKapitel"] = new[] { 3 },
            ["TheorieUnterkapitel"] = new[] { 4 },
            ["Gebiet"] = new[] { 2 },
            ["News"] = new[] { 3, 4, 5 },
            ["Werbelink"] = new[] { 3 },
        };

        static readonly JsonSerializerOptions JsonOptionen = new JsonSerializerOptions { IncludeFields = true };

        public string Ordner { get; }
        public Daten Inhalt { get; }

        public StudyStore(string ordner)
        {
            Ordner = ordner;
            Directory.CreateDirectory(ordner);
            string datei = Path.Combine(ordner, "store.json");
            Inhalt = File.Exists(datei) ? JsonSerializer.Deserialize<Daten>(File.ReadAllText(datei), JsonOptionen) : new Daten();
            SeedEinlesen();
            Speichern();
        }

        public void Speichern()
        {
            File.WriteAllText(Path.Combine(Ordner, "store.json"), JsonSerializer.Serialize(Inhalt, JsonOptionen));
        }

        public static DateTime Jetzt() => Sekunden(DateTime.UtcNow);

        void SeedEinlesen()
        {
            string seed;
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("seed.txt")))
                seed = reader.ReadToEnd();

            string thema = "";
            var geseedet = new List<Zeile>();
            foreach (string zeile in seed.Split('\n').Select(a => a.TrimEnd('\r')).Where(a => a.Trim() != "" && !a.StartsWith("#")))
            {
                string[] felder = zeile.Split('|');
                if (felder[0] == "Thema")
                    thema = felder[1];
                string zuThema = felder[0] == "Gebiet" || felder[0] == "News" || felder[0] == "Werbelink" ? "" : thema;
                SetzeZeile(zuThema, zeile);
                geseedet.Add(new Zeile { Thema = zuThema, Typ = felder[0], Id = felder[1] });
            }

            foreach (var alt in Inhalt.Zeilen.Where(a => !geseedet.Any(b => b.Thema == a.Thema && b.Typ == a.Typ && b.Id == a.Id)).ToList())
                LoescheZeile(alt.Thema, alt.Typ, alt.Id);
        }

        public void SetzeZeile(string thema, string text)
        {
            string[] felder = text.Split('|');
            var zeile = Inhalt.Zeilen.FirstOrDefault(a => a.Thema == thema && a.Typ == felder[0] && a.Id == felder[1]);
            if (zeile == null)
                Inhalt.Zeilen.Add(zeile = new Zeile { Thema = thema, Typ = felder[0], Id = felder[1], Aenderung = "N" });
            else if (zeile.Text == text && zeile.Aenderung != "D")
                return;
            else
                zeile.Aenderung = zeile.Aenderung == "D" ? "N" : "E";

            zeile.Text = text;
            zeile.Geaendert = Jetzt();
        }

        public void LoescheZeile(string thema, string typ, string id)
        {
            var zeile = Inhalt.Zeilen.FirstOrDefault(a => a.Thema == thema && a.Typ == typ && a.Id == id && a.Aenderung != "D");
            if (zeile != null)
            {
                zeile.Aenderung = "D";
                zeile.Geaendert = Jetzt();
                // Rows that name it as their owner in field 2 go with it (a question's answers,
                // a chapter's sub-chapters, a topic's questions).
                foreach (var kind in Aktuell(thema).Where(a => a.Text.Split('|').ElementAtOrDefault(2) == id).ToList())
                    LoescheZeile(thema, kind.Typ, kind.Id);
            }
        }

        public IEnumerable<Zeile> Katalog(string thema) => Inhalt.Zeilen.Where(a => thema != "" && a.Thema == thema);

        public IEnumerable<Zeile> Aktuell(string thema) => Katalog(thema).Where(a => a.Aenderung != "D");

        public IEnumerable<Zeile> Global(string typ) => Inhalt.Zeilen.Where(a => a.Thema == "" && a.Typ == typ && a.Aenderung != "D");

        public IEnumerable<Zeile> Themen() => Inhalt.Zeilen.Where(a => a.Typ == "Thema" && a.Aenderung != "D");

        public bool HatThema(string thema) => Aktuell(thema).Any(a => a.Typ == "Thema");

        public DateTime LetztesUpdate(string thema) => Katalog(thema).Max(a => a.Geaendert);

        /// <summary>
        /// The row as the service sends it: Base64 fields encoded, a topic's LastUpdate set to its
        /// last change.
        /// </summary>
        public string Senden(Zeile zeile)
        {
            string[] felder = zeile.Text.Split('|');
            if (Base64Felder.TryGetValue(zeile.Typ, out int[] indizes))
                foreach (int i in indizes.Where(a => a < felder.Length))
                    felder[i] = Convert.ToBase64String(Encoding.UTF8.GetBytes(felder[i]));
            if (zeile.Typ == "Thema")
                felder[16] = Datum(LetztesUpdate(zeile.Thema));
            return string.Join("|", felder);
        }

        /// <summary>
        /// The topic's download: gzip of UTF-8 text, one sent row per line. Made again when the
        /// topic changed since.
        /// </summary>
        public FileInfo Datei(string thema)
        {
            string pfad = Path.Combine(Ordner, "files", thema + ".gz");
            if (!File.Exists(pfad) || Sekunden(File.GetLastWriteTimeUtc(pfad)) <= LetztesUpdate(thema))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(pfad));
                using (var gzip = new GZipStream(File.Create(pfad), CompressionLevel.Optimal))
                using (var writer = new StreamWriter(gzip, new UTF8Encoding(false)))
                    foreach (var zeile in Aktuell(thema))
                        writer.Write(Senden(zeile) + "\n");
            }
            return new FileInfo(pfad);
        }

        public Konto KontoZuName(string nameOderEmail) => Inhalt.Konten.FirstOrDefault(a =>
            string.Equals(a.Name, nameOderEmail, StringComparison.OrdinalIgnoreCase) || string.Equals(a.Email, nameOderEmail, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The account of a user token, or null with the service's error text.
        /// </summary>
        public Konto KontoZuToken(string token, out string fehler)
        {
            fehler = null;
            if (string.IsNullOrEmpty(token) || !Inhalt.Tokens.TryGetValue(token, out string kontoId))
            {
                fehler = "Error: UT fehlt";
                return null;
            }
            var konto = Inhalt.Konten.FirstOrDefault(a => a.Id == kontoId);
            if (konto == null)
                fehler = "Error: Benutzer nicht vorhanden";
            return konto;
        }

        public Lernstand LernstandVon(Konto konto, string thema)
        {
            string key = konto.Id + "|" + thema;
            if (!Inhalt.Lernstaende.TryGetValue(key, out Lernstand lernstand))
                Inhalt.Lernstaende[key] = lernstand = new Lernstand();
            return lernstand;
        }

        public static string Hash(Konto konto, string kennwort) =>
            Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(konto.Id + ":" + kennwort)));

        public static string Datum(DateTime datum) => datum.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads the client's dates: yyyy-MM-dd HH:mm:ss (ToBueffelnDateFormat) or the service's own
        /// layout; empty gives MinValue.
        /// </summary>
        public static DateTime Lesen(string datum) => string.IsNullOrEmpty(datum) ? DateTime.MinValue :
            DateTime.SpecifyKind(DateTime.ParseExact(datum, new[] { "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None), DateTimeKind.Utc);

        static DateTime Sekunden(DateTime zeit) => new DateTime(zeit.Ticks - zeit.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
    }
}

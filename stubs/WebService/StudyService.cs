// Stands in for the study service the app talks SOAP 1.1 to (config key WebserviceDomain, here
// http://127.0.0.1:8765/StudyService.asmx): the actions WebserviceAccess (Bueffeln.Logic) calls, answered in the
// layouts its parsers read, from the store in StudyStore, and the catalogue files by HTTP GET.
// Start: dotnet run --project stubs/WebService -- [port] [dataFolder]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Bueffeln.WebService
{
    public class StudyService
    {
        static readonly XNamespace Ns = "http://www.studyservice.example/WS/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        HttpListener listener;
        StudyStore store;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            string dataFolder = args.Length > 1 ? args[1] : "webservice-data";
            new StudyService().Start(port, dataFolder);
            Console.WriteLine("Study service on http://127.0.0.1:" + port + "/StudyService.asmx, data in " + Path.GetFullPath(dataFolder) + " (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port, string dataFolder)
        {
            store = new StudyStore(dataFolder);
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Bearbeiten(context));
                }
            });
        }

        public void Stop()
        {
            listener.Close();
        }

        #region For tests: the service's own store API

        /// <summary>
        /// Adds or changes a catalogue row (seed form, see seed.txt) of a topic; "" for Gebiet, News
        /// and Werbelink rows.
        /// </summary>
        public void SetRow(string themaId, string row) => Aendern(() => store.SetzeZeile(themaId, row));

        public void DeleteRow(string themaId, string type, string id) => Aendern(() => store.LoescheZeile(themaId, type, id));

        public void AddPurchase(string user, string themaId) => Aendern(() => store.KontoZuName(user).Kaeufe.Add(themaId));

        public void AddAbo(string user, string themaId) => Aendern(() => store.KontoZuName(user).Abos.Add(themaId));

        public void SetTester(string user, bool isTester) => Aendern(() => store.KontoZuName(user).IsTester = isTester);

        void Aendern(Action aenderung)
        {
            lock (store)
            {
                aenderung();
                store.Speichern();
            }
        }

        #endregion

        void Bearbeiten(HttpListenerContext context)
        {
            try
            {
                if (context.Request.HttpMethod == "GET")
                {
                    DateiSenden(context);
                    return;
                }

                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // The action is taken from the name of the first element in the service namespace,
                // and the SOAPAction header is ignored, whereas an ASMX service picks the web
                // method by the SOAPAction header by default.
                XElement aufruf = XDocument.Parse(body).Descendants().First(a => a.Name.Namespace == Ns);
                var parameter = aufruf.Elements().ToDictionary(a => a.Name.LocalName, a => a.Value.Trim());
                string action = aufruf.Name.LocalName;

                object ergebnis;
                lock (store)
                {
                    ergebnis = Antworten(action, parameter, "http://" + context.Request.Url.Authority);
                    store.Speichern();
                }

                // ASMX layout: <action>Response/<action>Result holding the text or <string> rows.
                string resultName = action == "UT_GetFragenkatalogInfo" ? "GetFragenkatalogInfoResult" : action + "Result";
                object inhalt = ergebnis is string text ? text : ((IEnumerable<string>)ergebnis).Select(a => new XElement(Ns + "string", a));
                var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body", new XElement(Ns + (action + "Response"), new XElement(Ns + resultName, inhalt))));
                Schreiben(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting)));
            }
            catch (Exception e)
            {
                // Any failure, an unknown action included, answers HTTP 500 with only the
                // exception's message as plain text, whereas an ASMX service answers a failing
                // SOAP call with a soap:Fault envelope in text/xml.
                Schreiben(context, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(e.Message));
            }
        }

        /// <summary>
        /// The answer of one action: a string, or rows sent as &lt;string&gt; items.
        /// </summary>
        object Antworten(string action, Dictionary<string, string> p, string basisUrl)
        {
            string P(string name) => p.TryGetValue(name, out string wert) ? wert : "";
            string B64(string name) => Encoding.UTF8.GetString(Convert.FromBase64String(P(name)));
            string[] Zeilen(string name) => P(name).Split('\n', StringSplitOptions.RemoveEmptyEntries);

            // Catalogue, news and ads answer without an account; the rest needs a valid user token.
            var konto = store.KontoZuToken(P("sUT"), out string fehler);
            string thema = P("sThemaId");

            switch (action)
            {
                case "AT_GetServerTimeUTC":
                    return StudyStore.Datum(StudyStore.Jetzt());

                case "AT_RegisterUser":
                    string name = B64("sLoginName").Trim(), email = P("sEmail").Trim(), kennwort = B64("sPwd");
                    if (name == "" || email == "" || kennwort == "")
                        return "Bitte Benutzername, E-Mail und Kennwort angeben.";
                    if (store.KontoZuName(name) != null)
                        return "Der Benutzername ist bereits vergeben.";
                    if (store.KontoZuName(email) != null)
                        return "Diese E-Mail-Adresse ist bereits registriert.";
                    var neu = new StudyStore.Konto { Id = Guid.NewGuid().ToString(), Name = name, Email = email, Mandant = P("sMandant"), Newsletter = P("sNewsletter") == "1" };
                    neu.Kennwort = StudyStore.Hash(neu, kennwort);
                    store.Inhalt.Konten.Add(neu);
                    return "ok";

                case "AT_AppLogin":
                    var login = store.KontoZuName(B64("sUsr"));
                    if (login == null || login.Kennwort != StudyStore.Hash(login, B64("sPwd")))
                        return "Error: Benutzername oder Kennwort falsch";
                    if (login.MussAendern)
                        return "Error: Change";
                    string token = Guid.NewGuid().ToString("N");
                    store.Inhalt.Tokens[token] = login.Id;
                    return token;

                case "AT_PasswortVergessen":
                    var vergessen = store.KontoZuName(B64("sUserOrEmail"));
                    if (vergessen == null)
                        return "Error: Kein Konto zu diesem Namen oder dieser E-Mail-Adresse";
                    string neuesKennwort = Guid.NewGuid().ToString("N").Substring(0, 10);
                    vergessen.Kennwort = StudyStore.Hash(vergessen, neuesKennwort);
                    vergessen.MussAendern = true;
                    Ablegen("outbox", vergessen.Name, "An: " + vergessen.Email + "\nBetreff: Neues Kennwort\n\nHallo " + vergessen.Name + ",\n\nIhr neues Kennwort lautet: " + neuesKennwort + "\n");
                    return "ok";

                case "UT_PasswortAendern":
                    // The account named (after a reset the app has no token of it yet: "Error: Change"), else the token's.
                    var aendern = store.KontoZuName(B64("sUserOrEmail")) ?? konto;
                    if (aendern == null || aendern.Kennwort != StudyStore.Hash(aendern, B64("sPwdOld")))
                        return "Error: Das alte Kennwort ist falsch";
                    aendern.Kennwort = StudyStore.Hash(aendern, B64("sPwdNew"));
                    aendern.MussAendern = false;
                    return "Ok";

                case "AT_ProtokollEmail":
                    Ablegen("errors", "device" + P("iDevice"), "Betreff: " + B64("sTitle") + "\n\n" + B64("sBody"));
                    return "ok";

                case "UT_GetContainerThemenUTC":
                case "UT_GetContainerGebietThemenUTC":
                    // "id|LastUpdate|b64 Bezeichnung|InAppId|b64 icon (none)|Gebiet_id"
                    return store.Themen().Select(a => new { Klar = a.Text.Split('|'), Gesendet = store.Senden(a).Split('|') })
                        .Where(a => P("sGebietId") == "" || a.Klar[18] == P("sGebietId"))
                        .Select(a => string.Join("|", a.Klar[1], a.Gesendet[16], a.Gesendet[2], a.Klar[15], "", a.Klar[18])).ToList();

                case "UT_GetGebiete":
                    return store.Global("Gebiet").Select(a => store.Senden(a).Split('|'))
                        .SelectMany(a => new[] { string.Join("|", a.Take(4)), "Bild|" + a[3] + "|||0|image/png|" + a[3] + ".png|||" + a[4] }).ToList();

                case "UT_GetDBPath":
                    if (!store.HatThema(thema))
                        return "Error: Thema nicht vorhanden";
                    // A download with a user token subscribes the account to the topic.
                    if (konto != null && !konto.Abos.Contains(thema))
                        konto.Abos.Add(thema);
                    var datei = store.Datei(thema);
                    return basisUrl + "/files/" + datei.Name + "|" + datei.Length + "|" + StudyStore.Datum(datei.LastWriteTimeUtc);

                case "UT_GetFragenkatalogInfo":
                    if (!store.HatThema(thema))
                        return "Error: Thema nicht vorhanden";
                    return thema + "|" + string.Join("|", new[] { "Kapitel", "Unterkapitel", "Frage", "Antwort", "AntwortAuswahl", "Bild", "Video", "Datei", "Theorie" }
                        .Select(typ => store.Aktuell(thema).Count(a => a.Typ == typ)));

                case "UT_GetLastUpdateUTC":
                    if (!store.HatThema(thema))
                        return "Error: Thema nicht vorhanden";
                    return StudyStore.Datum(store.LetztesUpdate(thema));

                case "UT_GetChangeLogUTC":
                    if (!store.HatThema(thema))
                        return "Error: Thema nicht vorhanden";
                    DateTime seitUpdate = StudyStore.Lesen(P("sLastDateUTC"));
                    return store.Katalog(thema).Where(a => a.Geaendert > seitUpdate).OrderBy(a => a.Geaendert)
                        .Select(a => a.Typ + "|" + a.Aenderung + "|" + a.Id + "|" + StudyStore.Datum(a.Geaendert)).ToList();

                case "UT_GetObjects":
                    var ids = P("sObjIds").Split('|');
                    return store.Inhalt.Zeilen.Where(a => a.Thema != "" && a.Aenderung != "D" && a.Typ == P("sObjType") && ids.Contains(a.Id))
                        .GroupBy(a => a.Id).Select(a => store.Senden(a.First())).ToList();

                case "UT_GetNews":
                    return store.Global("News").Select(a => store.Senden(a).Split('|')).Where(a => a[7] == "" || a[7] == thema)
                        .OrderBy(a => int.Parse(a[1])).Select(a => string.Join("|", a.Skip(1).Take(6))).ToList();

                case "UT_GetAmazonLinks":
                    return store.Global("Werbelink").Select(a => store.Senden(a).Split('|')).Where(a => a[6] == "" || a[6] == thema)
                        .Select(a => string.Join("|", a.Skip(1).Take(5))).ToList();
            }

            if (konto == null)
                return fehler;

            switch (action)
            {
                case "UT_IsTester":
                    return konto.IsTester ? "TRUE" : "FALSE";

                case "UT_IsAutoSync2":
                    // No account switches automatic sync on; the app ignores the answer anyway.
                    return "False";

                case "UT_GetEmail":
                    return konto.Email;

                case "UT_SetEmail":
                    if (konto.Kennwort != StudyStore.Hash(konto, B64("sPwd")))
                        return "Error: Kennwort falsch";
                    konto.Email = P("sEmail");
                    return "Ok";

                case "UT_DeleteUser":
                    store.Inhalt.Konten.Remove(konto);
                    foreach (string key in store.Inhalt.Lernstaende.Keys.Where(a => a.StartsWith(konto.Id + "|")).ToList())
                        store.Inhalt.Lernstaende.Remove(key);
                    return "Ok";

                case "UT_GetContainerThemenFromUsr":
                    return konto.Abos.Where(store.HatThema).ToList();

                case "UT_SyncPurchases":
                    // The device's store purchases (sThemenIds) join the account's; the answer is all of them.
                    konto.Kaeufe = konto.Kaeufe.Union(P("sThemenIds").Split('|', StringSplitOptions.RemoveEmptyEntries)).ToList();
                    return string.Join("|", konto.Kaeufe);

                case "UT_SyncScoresUTC":
                {
                    // Stores the sent scores, answers those other devices sent since sLastDate:
                    // one row per question, "frage_id|SaveTime|ScoreVal|SaveTime|ScoreVal...".
                    var lernstand = store.LernstandVon(konto, thema);
                    DateTime seit = StudyStore.Lesen(P("sLastDate"));
                    var neue = new List<StudyStore.Score>();
                    foreach (string[] score in Zeilen("sScoreArr").Select(a => a.Split('|')))
                    {
                        if (!lernstand.Scores.Any(a => a.Frage == score[0] && a.Zeit == int.Parse(score[1])))
                            neue.Add(new StudyStore.Score { Frage = score[0], Zeit = int.Parse(score[1]), Wert = score[2], Empfangen = StudyStore.Jetzt() });
                    }
                    var antwort = lernstand.Scores.Where(a => a.Empfangen > seit).GroupBy(a => a.Frage)
                        .Select(a => a.Key + "|" + string.Join("|", a.Select(b => b.Zeit + "|" + b.Wert))).ToList();
                    lernstand.Scores.AddRange(neue);
                    return antwort;
                }

                case "UT_SyncGemerkteFragen":
                {
                    // Newer SaveTime wins; a newer reset date drops what was bookmarked before it.
                    // Answer: the reset date, then every bookmark "frage_id|IsGemerkt|SaveTime".
                    var lernstand = store.LernstandVon(konto, thema);
                    DateTime reset = StudyStore.Lesen(P("sLastDelDate"));
                    if (reset > lernstand.ResetDatum)
                        lernstand.ResetDatum = reset;
                    long grenze = new DateTimeOffset(DateTime.SpecifyKind(lernstand.ResetDatum, DateTimeKind.Utc)).ToUnixTimeSeconds();
                    foreach (string key in lernstand.Gemerkt.Where(a => a.Value.SaveTime < grenze).Select(a => a.Key).ToList())
                        lernstand.Gemerkt.Remove(key);
                    foreach (string[] merk in Zeilen("sGemerktArr").Select(a => a.Split('|')))
                    {
                        int saveTime = int.Parse(merk[2]);
                        if (saveTime >= grenze && (!lernstand.Gemerkt.TryGetValue(merk[0], out var alt) || alt.SaveTime < saveTime))
                            lernstand.Gemerkt[merk[0]] = new StudyStore.Merk { IsGemerkt = bool.Parse(merk[1]), SaveTime = saveTime };
                    }
                    return new[] { lernstand.ResetDatum.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
                        .Concat(lernstand.Gemerkt.Select(a => a.Key + "|" + a.Value.IsGemerkt + "|" + a.Value.SaveTime)).ToList();
                }

                case "UT_SyncBenutzerTheorie":
                {
                    // Keeps the first view of each theory item; answers all "theorie_id|date".
                    var lernstand = store.LernstandVon(konto, thema);
                    foreach (string[] theorie in Zeilen("sTheorieArr").Select(a => a.Split('|')))
                        lernstand.Theorie.TryAdd(theorie[0], int.Parse(theorie[1]));
                    return lernstand.Theorie.Select(a => a.Key + "|" + StudyStore.Datum(DateTimeOffset.FromUnixTimeSeconds(a.Value).LocalDateTime)).ToList();
                }
            }

            throw new ArgumentException("Unbekannte Aktion: " + action);
        }

        /// <summary>
        /// Serves files/&lt;topic&gt;.gz, from the byte a Range header asks for.
        /// </summary>
        void DateiSenden(HttpListenerContext context)
        {
            string pfad = Path.Combine(store.Ordner, "files", Path.GetFileName(context.Request.Url.AbsolutePath));
            if (!File.Exists(pfad))
            {
                Schreiben(context, 404, "text/plain", new byte[0]);
                return;
            }

            byte[] daten;
            lock (store)
                daten = File.ReadAllBytes(pfad);
            int von = 0, bis = daten.Length - 1;
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                string[] grenzen = range.Substring(6).Split('-');
                von = int.Parse(grenzen[0]);
                if (grenzen[1] != "")
                    bis = Math.Min(int.Parse(grenzen[1]), bis);
                context.Response.AddHeader("Content-Range", "bytes " + von + "-" + bis + "/" + daten.Length);
            }
            Schreiben(context, range == null ? 200 : 206, "application/gzip", daten.Skip(von).Take(bis - von + 1).ToArray());
        }

        void Schreiben(HttpListenerContext context, int status, string contentType, byte[] daten)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = daten.Length;
            context.Response.OutputStream.Write(daten, 0, daten.Length);
            context.Response.Close();
        }

        void Ablegen(string ordner, string name, string text)
        {
            string pfad = Path.Combine(store.Ordner, ordner);
            Directory.CreateDirectory(pfad);
            File.WriteAllText(Path.Combine(pfad, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff") + "-" + name + ".txt"), text);
        }
    }
}

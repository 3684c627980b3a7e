/*
 * Turns each web service operation into a named request sent through IWebServiceConnector as
 * string key/value pairs, then parses the XML reply into DTOs. Most replies are read by collecting
 * the text of every element named "string" and splitting it on '|'. Each method checks a fixed
 * field count and fixed positions for its rows. Failures surface differently per method: through
 * ErrorMessage or Type on a result, as null when a row is malformed, as DateTime.MinValue, or as
 * sentinel strings from the account methods. ConvertToObject maps typed rows into database
 * entities for GetObjects and GetGebiete. The only instance state is the IsAutoSync throttle; the
 * e-mail cache lives in the settings handler.
 */
using Bueffeln.Shared;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Dtos.Webservice;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bueffeln.Interfaces;
using Bueffeln.Dtos.Logic;
using System.Xml.Linq;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Holds no per-request state, so one instance can serve every call; concurrent IsAutoSync
    /// calls share the single throttle timestamp.
    /// </summary>
    public class WebServiceAccess : IWebServiceAccess
    {
        #region Public Methods

        /// <summary>
        /// True only when the current state reports a connection and at least one of Wi-Fi or
        /// mobile data is enabled; a connection with both disabled counts as not possible.
        /// </summary>
        public bool ConnectionPossible()
        {
            return (CurrentStateHandler.CurrentState.IsConnected && (CurrentStateHandler.CurrentState.WifiEnabled || CurrentStateHandler.CurrentState.MobileDataEnabled));
        }

        /// <summary>
        /// Truncates the current UTC time to midnight and converts it to a Unix timestamp string.
        /// Every call within the same UTC day therefore sends the same token, and it changes at UTC
        /// midnight rather than at local midnight.
        /// </summary>
        private string GetAppToken()
        {
            return DateTime.UtcNow.Date.ToUnixTimestamp().ToString();
        }

        /// <summary>
        /// Resolves the account helper on every call, so the token reflects the account stored at
        /// that moment; the UT_ requests in this class pass it as the user token.
        /// </summary>
        private string GetUserToken()
        {
            IAccountHelper accountHelper = BueffelnHelper.GetService<IAccountHelper>();
            return accountHelper.GetAccountInfo(true).Token;
        }


        /// <summary>
        /// Requests UT_GetAmazonLinks for the theme. gebietID is not sent to the server; it is only
        /// copied into every link built from the reply.
        /// </summary>
        public async Task<WebServiceGetWerbelinkResult> GetWerbelinksAsync(string themenId, string gebietID)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetAmazonLinks",
            new KeyValuePair<string, string>("sAT", GetAppToken()),
                        new KeyValuePair<string, string>("sUT", GetUserToken()),
                        new KeyValuePair<string, string>("sThemaId", themenId)
            );

            WebServiceGetWerbelinkResult result = new WebServiceGetWerbelinkResult();
            // A failed request returns an empty link list with ErrorMessage set, rather than null.
            if (response.HasError())
            {
                result.ErrorMessage = response.ErrorText;
                return result;
            }

            // One text per returned row: the text content of each element named "string". The
            // sequence stays lazy and is enumerated again by the Select below.
            IEnumerable<XText> datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();


            if (datenSection == null)
                return null;

            List<string[]> werbelinks = datenSection.Select(WerbelinkNode => WerbelinkNode.Value.Split('|')).ToList();

            // A single row whose first field starts with "Error:" is a server-side error rather
            // than data. The first seven characters are cut, so "Error: no access" becomes "no
            // access"; a text of seven characters or fewer is kept whole.
            if (werbelinks.ToList().Count == 1 && werbelinks[0][0].StartsWith("Error:"))
            {
                string errorText = werbelinks[0][0];

                if (errorText.Length > 7)
                    errorText = errorText.Substring(7);

                result.ErrorMessage = errorText;
                return result;
            }

            foreach (string[] splittedResult in werbelinks)
            {
                // A row without exactly five fields makes the whole call return null, discarding
                // links already parsed. Int32.Parse throws FormatException for a non-numeric width
                // or height, and nothing here catches it.
                if (splittedResult.Length != 5)
                    return null;

                // Field order in a row: object id, Nummer, link, width, height.
                var webserviceWerbelink = new Bueffeln.Dtos.Database.Werbelink()
                {
                    obj_id = splittedResult[0],
                    Nummer = splittedResult[1],
                    Link = splittedResult[2],
                    Width = Int32.Parse(splittedResult[3]),
                    Height = Int32.Parse(splittedResult[4]),
                    GebietId = gebietID
                };

                result.Werbelinks.Add(webserviceWerbelink);
            }
            return result;
        }

        /// <summary>
        /// Asks UT_GetChangeLogUTC for changes to the theme since lastUpdateTime, sent in
        /// ToBueffelnDateFormat. Each returned row reads "objType|changeType|objId|timestamp".
        /// </summary>
        public async Task<WebServiceChangeLogResult> GetChangeLogAsync(string sThemaId, DateTime lastUpdateTime)
        {
            string sLastDateUTC = lastUpdateTime.ToBueffelnDateFormat();

            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetChangeLogUTC",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", sThemaId),
                            new KeyValuePair<string, string>("sLastDateUTC", sLastDateUTC)
            );

            WebServiceChangeLogResult result = new WebServiceChangeLogResult();
            if (response.HasError())
            {
                result.ErrorMessage = response.ErrorText;
                return result;
            }

            IEnumerable<XText> datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();

            if (datenSection == null)
                return null;

            List<string[]> changelogs = datenSection.Select(highscoreNode => highscoreNode.Value.Split('|')).ToList();

            // The error row must be the only row and must consist of a single field. A row that
            // starts with "Error:" but contains a '|' is treated as data and then fails the
            // four-field check below.
            if (changelogs.Count == 1 && changelogs[0].Length == 1 && changelogs[0][0].StartsWith("Error:"))
            {
                string errorText = changelogs[0][0];

                if (errorText.Length > 7)
                    errorText = errorText.Substring(7);

                result.ErrorMessage = errorText;
                return result;
            }

            foreach (string[] splittedResult in changelogs)
            {
                // Any row without four fields turns the whole result into null. Exceptions from
                // ToDateTimeWebServiceFormat on the timestamp are not caught here.
                if (splittedResult.Length != 4)
                    return null;

                var webserviceChangelog = new Bueffeln.Dtos.Webservice.WebServiceChangeLogResultItem()
                {
                    ObjType = splittedResult[0],
                    ChangeType = splittedResult[1],
                    ObjId = splittedResult[2],
                    Zeitstempel = splittedResult[3].ToDateTimeWebServiceFormat()
                };

                result.Changelogs.Add(webserviceChangelog);
            }

            return result;


        }

        /// <summary>
        /// sLastDate is sent exactly as given, with no reformatting. Each row reads
        /// "alias|date|Fehlerpunkte|Dauer". There is no "Error:" row check, so a one-field error
        /// row fails the four-field check and the method returns null.
        /// </summary>
        public async Task<WebServiceHighscoresResult> GetHighscoresAsync(string sThemaId, string sLastDate)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetHighscores",
                        new KeyValuePair<string, string>("sAT", GetAppToken()),
                        new KeyValuePair<string, string>("sUT", GetUserToken()),
                        new KeyValuePair<string, string>("sThemaId", sThemaId),
                        new KeyValuePair<string, string>("sLastDate", sLastDate)
            );

            WebServiceHighscoresResult result = new WebServiceHighscoresResult();
            if (response.HasError())
            {
                result.ErrorMessage = response.ErrorText;
                return result;
            }

            IEnumerable<XText> datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();


            if (datenSection == null)
                return null;

            List<string[]> highscores = datenSection.Select(highscoreNode => highscoreNode.Value.Split('|')).ToList();

            foreach (string[] splittedResult in highscores)
            {
                if (splittedResult.Length != 4)
                    return null;

                var webserviceHighscore = new Bueffeln.Dtos.Webservice.WebServiceHighscoresResultItem()
                {
                    Alias = splittedResult[0],
                    Date = splittedResult[1].ToDateTimeWebServiceFormat(),
                    Fehlerpunkte = Int32.Parse(splittedResult[2]),
                    Dauer = Int32.Parse(splittedResult[3])
                };

                result.Highscores.Add(webserviceHighscore);
            }

            return result;
        }

        /// <summary>
        /// An empty or null sGebietId sends UT_GetContainerThemenUTC with only the container id;
        /// any other value sends UT_GetContainerGebietThemenUTC with the Gebiet id as well.
        /// </summary>
        public async Task<WebServiceGetContainerThemenUTCResult> GetContainerThemenUTCAsync(string sContainerId, string sGebietId = "")
        {
            WebServiceResponse response = string.IsNullOrEmpty(sGebietId) ? await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetContainerThemenUTC",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                new KeyValuePair<string, string>("sUT", GetUserToken()),
                new KeyValuePair<string, string>("sContainerId", sContainerId)
                ) :
                await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetContainerGebietThemenUTC",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                new KeyValuePair<string, string>("sUT", GetUserToken()),
                new KeyValuePair<string, string>("sContainerId", sContainerId),
                new KeyValuePair<string, string>("sGebietId ", sGebietId)
                );


            WebServiceGetContainerThemenUTCResult result = new WebServiceGetContainerThemenUTCResult();
            if (response.HasError())
            {
                result.ErrorMessage = response.ErrorText;
                return result;
            }


            // The row texts are copied into a list once, so the indexed loop below can also put
            // the raw row into error reports.
            List<string> themen = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>().Select(a => a.Value).ToList();

            for (int i = 0; i < themen.Count; i++)
            {
                var webserviceTopic = new WebServiceGetContainerThemenUTCResultItem();
                // Rows read "themaId|dd.MM.yyyy HH:mm:ss|name|inAppId|icon|gebietId".
                string[] themeninfos = themen[i].Split('|');
                // A short row or a timestamp in another format throws inside this try, is reported
                // in the background, and the loop continues. With a four-field row, for example,
                // the item keeps ThemaId, TimeStamp, Name and InAppID, and Icon and GebietID stay
                // unset.
                try
                {
                    webserviceTopic.ThemaId = themeninfos[0];
                    // ParseExact with the invariant culture accepts only this exact day-first,
                    // 24-hour layout.
                    webserviceTopic.TimeStamp = DateTime.ParseExact(themeninfos[1], "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    webserviceTopic.Name = themeninfos[2];
                    webserviceTopic.InAppID = themeninfos[3];

                    webserviceTopic.Icon = themeninfos[4];
                    webserviceTopic.GebietID = themeninfos[5];
                }
                catch (Exception webserviceException)
                {
                    ExceptionHandler.ReportBackgroundException(webserviceException, "GetContainerThemenUTCAsync -> Object : " + themen[i]);
                }

                // Added outside the try, so every row yields exactly one item, even one that is
                // only partly filled.
                result.Themen.Add(webserviceTopic);

            }
            return result;
        }

        /// <summary>
        /// Returns the raw row texts directly as theme ids, without splitting; a failed request
        /// leaves ThemenIds unset and ErrorMessage filled.
        /// </summary>
        public async Task<WebServiceGetContainerThemenResult> GetContainerThemenFromUsr(string sContainerId)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetContainerThemenFromUsr",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                new KeyValuePair<string, string>("sUT", GetUserToken()),
                new KeyValuePair<string, string>("sContainerId", sContainerId)
            );

            WebServiceGetContainerThemenResult result = new WebServiceGetContainerThemenResult();
            if (response.HasError())
            {
                result.ErrorMessage = response.ErrorText;
                return result;
            }


            IEnumerable<XText> datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();

            if (datenSection == null)
                return null;

            result.ThemenIds = datenSection.Select(a => a.Value).ToList();

            return result;
        }

        /// <summary>
        /// Sends only the app token and the Mandant id. A failed request returns null, with no
        /// error message.
        /// </summary>
        public async Task<WebServiceGetLegalsResult> GetLegalsResult(string mandantID)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_GetLegals",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                 new KeyValuePair<string, string>("sMdtId", mandantID)
            );

            if (response.HasError())
                return null;

            XElement datenSection = response.Content.Root;

            if (datenSection == null)
                return null;

            // Root.Value joins all text in the reply, so the whole reply is split as one string.
            // It must have exactly thirteen fields: a leading field that is not read, then three
            // groups of id, name, change date and text, one group for each of AGB, Datenschutz and
            // Impressum.
            string[] splittedResult = datenSection.Value.Split('|');

            if (splittedResult.Length != 13)
                return null;

            Bueffeln.Dtos.Database.Legal legalGeneral = new Legal();
            legalGeneral.Bezeichnung = splittedResult[2];
            legalGeneral.obj_id = splittedResult[1];
            // The change date is stored as a Unix timestamp, converted from the web service date
            // format.
            legalGeneral.Aenderungsdatum = splittedResult[3].ToDateTimeWebServiceFormat().ToUnixTimestamp();
            // Every occurrence of "Legal" is removed from the text field before Base64 decoding.
            // Decode throws FormatException if what remains is not valid Base64.
            legalGeneral.Text = Decode(splittedResult[4].Replace("Legal", ""), Encoding.UTF8);

            Bueffeln.Dtos.Database.Legal legalData = new Legal();
            legalData.Bezeichnung = splittedResult[6];
            legalData.obj_id = splittedResult[5];
            legalData.Aenderungsdatum = splittedResult[7].ToDateTimeWebServiceFormat().ToUnixTimestamp();
            legalData.Text = Decode(splittedResult[8].Replace("Legal", ""), Encoding.UTF8);

            Bueffeln.Dtos.Database.Legal legalPrint = new Legal();
            legalPrint.Bezeichnung = splittedResult[10];
            legalPrint.obj_id = splittedResult[9];
            legalPrint.Aenderungsdatum = splittedResult[11].ToDateTimeWebServiceFormat().ToUnixTimestamp();
            legalPrint.Text = Decode(splittedResult[12].Replace("Legal", ""), Encoding.UTF8);

            WebServiceGetLegalsResult result = new WebServiceGetLegalsResult();
            result.AGB = legalGeneral;
            result.Datenschutz = legalData;
            result.Impressum = legalPrint;
            return result;
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", so ToLower sends "true" or "false".
        /// </summary>
        public async Task<WebServiceDbFileInfoResult> GetDbFileInfoAsync(string sThemaId, bool bFull = true)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetDBPath",
                        new KeyValuePair<string, string>("sAT", GetAppToken()),
                        new KeyValuePair<string, string>("sUT", GetUserToken()),
                        new KeyValuePair<string, string>("sThemaId", sThemaId),
                        new KeyValuePair<string, string>("bFull", bFull.ToString().ToLower())
            );


            WebServiceDbFileInfoResult result = new WebServiceDbFileInfoResult();
            if (response.HasError())
            {
                result.ErrorMessage = response.ErrorText;
                return result;
            }

            XElement datenSection = response.Content.Root;
            if (datenSection == null)
                return null;

            // Root.Value is the whole reply text. It must split into exactly
            // "path|size|creationDate", otherwise the result is null. long.Parse throws on a
            // non-numeric size.
            string[] splittedResult = datenSection.Value.Split('|');

            if (splittedResult.Length != 3)
                return null;

            result.FilePath = splittedResult[0];
            result.FileSize = long.Parse(splittedResult[1]);
            result.CreationFileDate = splittedResult[2].ToDateTimeWebServiceFormat();
            return result;
        }

        /// <summary>
        /// DateTime.MinValue stands for "no known update" in every failure path. These are: an
        /// empty id or the empty Guid's string form, both of which skip the request; a service
        /// error; a missing result node; and an unparseable value.
        /// </summary>
        public async Task<DateTime> GetLastUpdateAsync(string sThemaId)
        {

            if (string.IsNullOrEmpty(sThemaId) || sThemaId == Guid.Empty.ToString())
                return DateTime.MinValue;

            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetLastUpdateUTC",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                new KeyValuePair<string, string>("sUT", GetUserToken()),
                new KeyValuePair<string, string>("sThemaId", sThemaId)
            );

            if (response.HasError())
                return DateTime.MinValue;

            // Takes the first text node whose parent element is named after the request's WsMethod
            // followed by "Result", which is where the SOAP result value sits.
            XText datenSection = response.Content.Root.DescendantNodes().FirstOrDefault(x => x is XText
                            && x.Parent.Name.LocalName == response.WsMethod + "Result") as XText;

            if (datenSection != null)
            {
                try
                {
                    return datenSection.Value.ToDateTimeWebServiceFormat();
                }
                catch (FormatException e)
                {
                    ExceptionHandler.ReportBackgroundException(e, "Value:" + datenSection.Value);
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Sends UT_GetNews with the store's device type as an integer, the theme and the app
        /// version. A failed request returns null instead of an empty list.
        /// </summary>
        public async Task<List<WebServiceNewsResult>> GetProfilAsync(Store store, string sThemaId)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetNews",
                        new KeyValuePair<string, string>("sAT", GetAppToken()),
                        new KeyValuePair<string, string>("sUT", GetUserToken()),
                        new KeyValuePair<string, string>("iDevice", ((int)StoreNameToWebServiceDeviceType(store)).ToString()),
                        new KeyValuePair<string, string>("sThemaId", sThemaId),
                        new KeyValuePair<string, string>("sVersion", BueffelnHelper.Config().GetAppVersion())
            );

            if (response.HasError())
                return null;

            // Unlike the methods that look for "string" elements, this matches text whose
            // grandparent is the result element, that is, text one element level below the result.
            var datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText
                && x.Parent.Parent.Name.LocalName == response.WsMethod + "Result").Select(a => a as XText).ToList();

            List<WebServiceNewsResult> result = new List<WebServiceNewsResult>();
            foreach (XText item in datenSection)
            {
                // Each item must have six fields: number, date, Base64 text, Base64 link, Base64
                // title and Base64 image bytes. Any other count makes the whole list null.
                string[] splittedResult = item.Value.Split('|');

                if (splittedResult.Length != 6)
                    return null;

                WebServiceNewsResult newEntry = new WebServiceNewsResult();
                // int.Parse and the Base64 decoders throw on malformed fields, and nothing here
                // catches those exceptions.
                newEntry.Nr = int.Parse(splittedResult[0]);
                newEntry.Datum = splittedResult[1].ToDateWebServiceFormat();
                newEntry.Text = Decode(splittedResult[2], Encoding.UTF8);
                newEntry.Link = Decode(splittedResult[3], Encoding.UTF8);
                newEntry.Titeltext = Decode(splittedResult[4], Encoding.UTF8);
                newEntry.Image = Convert.FromBase64String(splittedResult[5]);

                result.Add(newEntry);
            }

            return result;
        }

        /// <summary>
        /// Needs only the app token. A service error or a missing result node gives
        /// DateTime.MinValue; a malformed value is not caught.
        /// </summary>
        public async Task<DateTime> GetServerTimeAsync()
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_GetServerTimeUTC",
                new KeyValuePair<string, string>("sAT", GetAppToken())
            );

            if (response.HasError())
                return DateTime.MinValue;

            XText datenSection = response.Content.Root.DescendantNodes().FirstOrDefault(x => x is XText
                            && x.Parent.Name.LocalName == response.WsMethod + "Result") as XText;

            if (datenSection != null)
                return datenSection.Value.ToDateTimeWebServiceFormat();

            return DateTime.MinValue;
        }

        /// <summary>
        /// A failed request yields an empty list, not null. Each row is converted without a theme
        /// id, so row types that take themaId get null.
        /// </summary>
        public async Task<List<object>> GetGebiete()
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetGebiete",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                new KeyValuePair<string, string>("sUT", GetUserToken())
            );

            if (response.HasError())
                return new List<object>();

            List<string> datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText
                && x.Parent.Name.LocalName == "string").Cast<XText>().Select(a => a.Value).ToList();

            List<string[]> splittedResults = datenSection?.Select(a => a.Split('|'))
                ?.ToList();

            List<object> result = new List<object>();

            splittedResults.ForEach(splittedResult =>
            {

                // Only the first object of each row is kept. A row whose type ConvertToObject does
                // not handle yields an empty list, and First then throws
                // InvalidOperationException.
                result.Add(ConvertToObject(splittedResult, null).First());
            });

            return result;
        }


        /// <summary>
        /// Title and body are sent Base64-encoded as UTF-8, so line breaks and '|' inside them
        /// reach the service only as Base64 characters. errorReport is passed through to the
        /// connector's SendRequest overload, and the reply is not read.
        /// </summary>
        public async Task ProtokollEmailAsync(Store store, string sTitle, string sBody, bool errorReport = true)
        {
            await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_ProtokollEmail", errorReport,
                        new KeyValuePair<string, string>("sAT", GetAppToken()),
                        new KeyValuePair<string, string>("iDevice", ((int)StoreNameToWebServiceDeviceType(store)).ToString()),
                        new KeyValuePair<string, string>("sTitle", Encode(sTitle)),
                        new KeyValuePair<string, string>("sBody", Encode(sBody))
            );
        }

        /// <summary>
        /// The reply is not inspected, so a rejected highscore is not reported to the caller.
        /// </summary>
        public async Task SetHighscoreAsync(string sThemaId, string sAlias, int iPoints, int iSeconds)
        {

            await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SetHighscore",
                new KeyValuePair<string, string>("sAT", GetAppToken()),
                new KeyValuePair<string, string>("sUT", GetUserToken()),
                new KeyValuePair<string, string>("sThemaId", sThemaId),
                new KeyValuePair<string, string>("sAlias", sAlias),
                new KeyValuePair<string, string>("iPoints", iPoints.ToString()),
                new KeyValuePair<string, string>("iSeconds", iSeconds.ToString())
            );
        }


        #endregion

        #region Private Methods

        private string GetSoapResult(string wsMethod)
        {
            return string.Format("{0}Result", wsMethod);
        }

        /// <summary>
        /// Converts Base64 text to bytes, then decodes the bytes with the given encoding; every
        /// caller here passes UTF-8. For example, "SGk=" becomes "Hi" and "Mw==" becomes "3".
        /// Invalid Base64 throws FormatException.
        /// </summary>
        private string Decode(string encoded, Encoding encoding)
        {
            byte[] bytes = Convert.FromBase64String(encoded);
            return encoding.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The inverse of Decode for UTF-8: "Hi" becomes "SGk=". It carries credentials, user names
        /// and protocol texts as plain Base64 characters.
        /// </summary>
        private string Encode(string decoded)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(decoded);
            return Convert.ToBase64String(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Uploads the local scores and receives the server's scores for the theme since
        /// lastSyncDate. The tuple's list is what the caller is expected to merge locally.
        /// </summary>
        public async Task<Tuple<WebServiceSyncScoresResult, List<Score>>> SyncScoresAsync(string themaId, List<Score> scores, DateTime lastSyncDate)
        {
            // Builds one line per score: "frage_id|SaveTime|ScoreVal" plus a newline. For example,
            // scores (q1, 100, 0.5) and (q2, 200, 1) become "q1|100|0.5\nq2|200|1\n". An empty
            // list sends an empty string.
            string scoresAssemble = scores.Aggregate(string.Empty, (current, score) => current + string.Format("{0}|{1}|{2}\n", score.frage_id, score.SaveTime, score.ScoreVal));
            string sLastDateUTC = lastSyncDate.ToBueffelnDateFormat();

            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SyncScoresUTC",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", themaId),
                            new KeyValuePair<string, string>("sLastDate", sLastDateUTC),
                            new KeyValuePair<string, string>("sScoreArr", scoresAssemble)
            );

            // An error text beginning with "Benutzer" is classified as ErrorOnline, and any other
            // error as Error; the tuple's list is null in both cases.
            if (response.HasError())
                return new Tuple<WebServiceSyncScoresResult, List<Score>>(new WebServiceSyncScoresResult()
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                }, null);

            // DescendantNodes lists every element and text node of the document in order. The
            // parsing below relies on positions in that list, not on element names.
            List<XNode> datenSection = response.Content.DescendantNodes().ToList();

            // Fewer than five nodes means the server returned no score rows. The result is
            // NothingToDo with a null list when nothing was uploaded either, otherwise OK with an
            // empty list.
            if (datenSection.Count < 5)
            {
                if (scores.Count == 0)
                    return new Tuple<WebServiceSyncScoresResult, List<Score>>(new WebServiceSyncScoresResult()
                    {
                        Type = WebServiceSyncResultType.NothingToDo
                    }, null);

                return new Tuple<WebServiceSyncScoresResult, List<Score>>(new WebServiceSyncScoresResult()
                {
                    Type = WebServiceSyncResultType.OK
                }, new List<Score>());
            }

            List<Score> ergebnisList = new List<Score>();
            // From index 5, every second node is read as a row text, skipping the element nodes
            // that sit between texts. A non-text node at one of these positions throws
            // InvalidCastException.
            for (int i = 5; i < datenSection.Count(); i += 2)
            {
                ergebnisList.AddRange(CreateWebserviceScoresFromString(((XText)datenSection[i]).Value));
            }

            WebServiceSyncScoresResult result = new WebServiceSyncScoresResult() { Type = WebServiceSyncResultType.OK };
            return new Tuple<WebServiceSyncScoresResult, List<Score>>(result, ergebnisList);
        }

        /// <summary>
        /// Uploads GemerkteFrage entries together with the locally stored last reset date (sent as
        /// sLastDelDate), and receives the server's entries and its reset date.
        /// </summary>
        public async Task<Tuple<WebServiceSyncGemerkteFragenResult, List<GemerkteFrage>>> SyncGemerkteFragen(string themaId, List<GemerkteFrage> gemerkteFragen)
        {
            // Each entry becomes "frage_id|IsGemerkt|SaveTime" plus a newline. For example, (q1,
            // true, 100) becomes "q1|True|100\n", which matches bool.Parse on the way back.
            string scoresAssemble = gemerkteFragen.Aggregate(string.Empty, (current, gemerkteFrage) => current + string.Format("{0}|{1}|{2}\n", gemerkteFrage.frage_id, gemerkteFrage.IsGemerkt, gemerkteFrage.SaveTime));

            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SyncGemerkteFragen",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", themaId),
                            new KeyValuePair<string, string>("sLastDelDate", BueffelnHelper.GetSettings().LastGemerkteFragenResetDate.ToBueffelnDateFormat()),
                            new KeyValuePair<string, string>("sGemerktArr", scoresAssemble)
            );

            if (response.HasError())
                return new Tuple<WebServiceSyncGemerkteFragenResult, List<GemerkteFrage>>(new WebServiceSyncGemerkteFragenResult()
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                }, null);

            List<XNode> datenSection = response.Content.DescendantNodes().ToList();

            // There is no node-count check here. Node 5 must exist and hold the server's last
            // reset date as text; otherwise the indexer or the cast throws. Rows start at node 7,
            // every second node.
            DateTime lastResetDate = ((XText)datenSection[5]).Value.ToDateTimeBueffelnFormat();
            List<GemerkteFrage> ergebnisList = new List<GemerkteFrage>();
            for (int i = 7; i < datenSection.Count(); i += 2)
            {
                ergebnisList.AddRange(CreateWebserviceGemerkteFragenFromString(((XText)datenSection[i]).Value));
            }

            // LastResetDate passes the server's reset date to the caller, so it can update the
            // local reset date used in the next upload.
            WebServiceSyncGemerkteFragenResult result = new WebServiceSyncGemerkteFragenResult() { Type = WebServiceSyncResultType.OK, LastResetDate = lastResetDate };
            return new Tuple<WebServiceSyncGemerkteFragenResult, List<GemerkteFrage>>(result, ergebnisList);
        }

        public async Task<Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>> SyncBenutzerTheorie(string themaId, List<TheorieScore> theorieScore)
        {

            // A fixed Unix timestamp that replaces a ViewDate of 0 in the upload, so the server
            // always receives a real timestamp.
            int baseDate = new DateTime(2022, 8, 1).ToUnixTimestamp();

            // Rows "theorie_id|ViewDate" are joined with "\n", without a trailing newline. For
            // example, (t1, 0) and (t2, 1234) become "t1|<base timestamp>\nt2|1234".
            string scoresAssemble = string.Join("\n", theorieScore.Select(a => a.theorie_id + "|" + (a.ViewDate == 0 ? baseDate : a.ViewDate)));


            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SyncBenutzerTheorie",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", themaId),
                            new KeyValuePair<string, string>("sTheorieArr", scoresAssemble)
            );




            if (response.HasError())
                return new Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>(new WebServiceSyncBenutzerTheorieResult()
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                }, null);

            List<XNode> datenSection = response.Content.DescendantNodes().ToList();

            // Same rule as SyncScoresAsync: fewer than five nodes gives NothingToDo if nothing was
            // uploaded, otherwise OK with an empty list.
            if (datenSection.Count < 5)
            {
                if (theorieScore.Count == 0)
                    return new Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>(new WebServiceSyncBenutzerTheorieResult()
                    {
                        Type = WebServiceSyncResultType.NothingToDo
                    }, null);

                return new Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>(new WebServiceSyncBenutzerTheorieResult()
                {
                    Type = WebServiceSyncResultType.OK
                }, new List<TheorieScore>());
            }

            List<TheorieScore> ergebnisList = new List<TheorieScore>();
            // Every second node from index 5 is a row "theorie_id|dd.MM.yyyy HH:mm:ss". The time
            // becomes a Unix ViewDate, and every returned entry is marked Watched. A malformed
            // time throws FormatException.
            for (int i = 5; i < datenSection.Count(); i += 2)
            {
                var theorie = ((XText)datenSection[i]).Value.Split('|');
                ergebnisList.Add(new TheorieScore()
                {
                    theorie_id = theorie[0],
                    Watched = true,
                    ViewDate = DateTime.ParseExact(theorie[1], "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToUnixTimestamp()
                });
            }

            WebServiceSyncBenutzerTheorieResult result = new WebServiceSyncBenutzerTheorieResult() { Type = WebServiceSyncResultType.OK };
            return new Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>(result, ergebnisList);
        }

        /// <summary>
        /// Reports the in-app purchased theme ids, joined with '|', together with the store's
        /// device type. An empty list sends an empty string.
        /// </summary>
        public async Task<WebServiceSyncPurchasesResult> SyncPurchases(Store store, List<string> inAppPurchasedThemenIds)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SyncPurchases",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("iDevice", ((int)StoreNameToWebServiceDeviceType(store)).ToString()),
                            new KeyValuePair<string, string>("sThemenIds", String.Join("|", inAppPurchasedThemenIds))
            );

            if (response.HasError())
            {
                return new WebServiceSyncPurchasesResult()
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                };
            }

            List<XNode> datenSection = response.Content.DescendantNodes().ToList();

            // Fewer than five nodes means no purchases came back: the result is OK with an empty,
            // non-null list.
            if (datenSection.Count < 5)
                return new WebServiceSyncPurchasesResult()
                {
                    Type = WebServiceSyncResultType.OK,
                    PurchasedThemenIds = new List<string>()
                };

            // Node 4 holds all purchased ids as one '|'-joined text, so "a|b" gives ["a", "b"]. A
            // non-text node at that position throws InvalidCastException.
            List<string> purchasedThemenIds = ((XText)datenSection[4]).Value.Split('|').ToList();


            WebServiceSyncPurchasesResult result = new WebServiceSyncPurchasesResult()
            {
                Type = WebServiceSyncResultType.OK,
                PurchasedThemenIds = purchasedThemenIds
            };

            return result;
        }

        /// <summary>
        /// Starts at MinValue so the first IsAutoSync call queries the server; after that it holds
        /// the local time of the last query.
        /// </summary>
        private DateTime lastCheckIsAutoSync = DateTime.MinValue;

        /// <summary>
        /// Queries the auto-sync mode from the server.
        /// Always returns "False", so no automatic synchronization is carried out.
        /// </summary>
        public virtual async Task<string> IsAutoSync()
        {
            // can be called many times; the server is queried at most every 30 minutes
            if (lastCheckIsAutoSync < DateTime.Now.AddMinutes(-30))
            {
                // Stored before the request is awaited, so a request that throws still counts, and
                // the next query waits another 30 minutes.
                lastCheckIsAutoSync = DateTime.Now;
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_IsAutoSync2",
                                new KeyValuePair<string, string>("sAT", GetAppToken()),
                                new KeyValuePair<string, string>("sUT", GetUserToken())
                );

                response.Content.Root.Value.Trim();
            }
            return "False";
        }

        /// <summary>
        /// Both filters are sent as given; the empty defaults send empty strings. A failed request
        /// returns an empty list.
        /// </summary>
        public async Task<List<WebServiceGetUserThemenResult>> GetUserThemen(string sFilterStore = "", string sThemaAccessType = "")
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetUserThemen",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sFilterStore", sFilterStore),
                            new KeyValuePair<string, string>("sThemaAccessType", sThemaAccessType)
            );

            List<WebServiceGetUserThemenResult> result = new List<WebServiceGetUserThemenResult>();
            if (response.HasError())
            {
                return result;
            }

            IEnumerable<XText> datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();

            if (datenSection == null)
                return null;

            List<string[]> themenInfos = datenSection.Select(themaNode => themaNode.Value.Split('|')).ToList();

            foreach (string[] splittedResult in themenInfos)
            {
                // Each row must read "gruppenKz|store|accessType". Any other field count makes the
                // whole result null.
                if (splittedResult.Length != 3)
                    return null;

                WebServiceGetUserThemenResult newEntry = new WebServiceGetUserThemenResult();

                newEntry.ThemaGruppenKz = splittedResult[0];
                newEntry.Store = splittedResult[1];
                newEntry.ThemaAcessType = splittedResult[2];
                result.Add(newEntry);
            }

            return result;
        }

        /// <summary>
        /// A failed request returns a typed result with Type and ErrorMessage; "Benutzer"-prefixed
        /// errors map to ErrorOnline, as in the sync methods.
        /// </summary>
        public async Task<WebServiceGetUserSettingsResult> GetUserSettings()
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetUserSettings",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken())
            );

            if (response.HasError())
            {
                return new WebServiceGetUserSettingsResult
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                };
            }

            XDocument document = response.Content;

            WebServiceGetUserSettingsResult result = new WebServiceGetUserSettingsResult { Type = WebServiceSyncResultType.OK, Data = new List<KeyValue>() };


            IEnumerable<XText> datenSection = document.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();

            if (datenSection == null)
                return result;

            List<string[]> dataLines = datenSection.Select(a => a.Value).ToList().Select(a => a.Split('|')).ToList();

            // Every row must be "key|value". A single row with more or fewer fields makes the
            // method return null instead of the partly filled result.
            foreach (string[] splittedResult in dataLines)
            {
                if (splittedResult.Length != 2)
                    return null;

                result.Data.Add(new KeyValue { Key = splittedResult[0], Value = splittedResult[1] });
            }


            return result;
        }

        /// <summary>
        /// Pairs are sent as "key|value" joined with ';'. For example, [(a, 1), (b, 2)] becomes
        /// "a|1;b|2", and an empty list sends an empty string. The format holds only while keys and
        /// values contain neither separator.
        /// </summary>
        public async Task<WebServiceSetUserSettingsResult> SetUserSettings(List<KeyValue> data)
        {
            string dataString = string.Join(";", data.Select(a => a.Key + "|" + a.Value));

            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SetUserSettings",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sSettings ", dataString)
            );

            if (response.HasError())
            {
                return new WebServiceSetUserSettingsResult
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                };
            }

            // Success carries no data; only the classification of a failed request is returned.
            return new WebServiceSetUserSettingsResult
            {
                Type = WebServiceSyncResultType.OK,
            };

        }

        /// <summary>
        /// Reads the settings stored for one theme, using the same "key|value" rows and the same
        /// null rule for malformed rows as GetUserSettings.
        /// </summary>
        public async Task<WebServiceGetThemaSettingsResult> GetThemaSettings(string themaId)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetThemaSettings",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", themaId)
            );

            if (response.HasError())
            {
                return new WebServiceGetThemaSettingsResult
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                };
            }

            XDocument document = response.Content;

            WebServiceGetThemaSettingsResult result = new WebServiceGetThemaSettingsResult { Type = WebServiceSyncResultType.OK, Data = new List<KeyValue>() };


            IEnumerable<XText> datenSection = document.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();

            if (datenSection == null)
                return result;

            List<string[]> dataLines = datenSection.Select(a => a.Value).ToList().Select(a => a.Split('|')).ToList();


            foreach (string[] splittedResult in dataLines)
            {
                if (splittedResult.Length != 2)
                    return null;

                result.Data.Add(new KeyValue { Key = splittedResult[0], Value = splittedResult[1] });
            }

            return result;
        }

        /// <summary>
        /// Sends the theme's settings in the same "key|value;key|value" form as SetUserSettings,
        /// scoped by the theme id.
        /// </summary>
        public async Task<WebServiceSetThemaSettingsResult> SetThemaSettings(string themaId, List<KeyValue> data)
        {
            string dataString = string.Join(";", data.Select(a => a.Key + "|" + a.Value));

            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SetThemaSettings",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", themaId),
                            new KeyValuePair<string, string>("sSettings ", dataString)
            );

            if (response.HasError())
            {
                return new WebServiceSetThemaSettingsResult
                {
                    Type = response.ErrorText.StartsWith("Benutzer") ? WebServiceSyncResultType.ErrorOnline : WebServiceSyncResultType.Error,
                    ErrorMessage = response.ErrorText
                };
            }

            return new WebServiceSetThemaSettingsResult
            {
                Type = WebServiceSyncResultType.OK,
            };

        }



        #endregion

        #region Private Helper

        /// <summary>
        /// One row holds a question id followed by SaveTime/ScoreVal pairs. For example,
        /// "q1|100|0.5|200|0.75" gives two scores for q1, at 100 with 0.5 and at 200 with 0.75,
        /// both tagged Lernalgorithmus.V2018. A row with a dangling time and no value makes items[i
        /// + 1] throw ArgumentOutOfRangeException.
        /// </summary>
        private List<Score> CreateWebserviceScoresFromString(string webserviceString)
        {
            List<Score> scores = new List<Score>();

            List<string> items = webserviceString.Split('|').ToList();
            string frage_id = items[0];

            for (int i = 1; i < items.Count; i += 2)
            {
                scores.Add(new Score()
                {
                    frage_id = frage_id,
                    SaveTime = int.Parse(items[i]),
                    ScoreVal = double.Parse(items[i + 1]),
                    Lernalgorithmus = Lernalgorithmus.V2018
                });
            }

            return scores;
        }

        /// <summary>
        /// One row is exactly one entry, "frage_id|bool|saveTime". It is returned as a one-element
        /// list so the caller can AddRange it, as it does with scores. Too few fields or
        /// unparseable values throw.
        /// </summary>
        private List<GemerkteFrage> CreateWebserviceGemerkteFragenFromString(string webserviceString)
        {
            List<GemerkteFrage> scores = new List<GemerkteFrage>();

            List<string> items = webserviceString.Split('|').ToList();

            scores.Add(new GemerkteFrage()
            {
                frage_id = items[0],
                IsGemerkt = bool.Parse(items[1]),
                SaveTime = int.Parse(items[2])
            }); ;

            return scores;
        }

        /// <summary>
        /// Fetches the given objects of one type as full rows, retrying only the send, and throws
        /// WebServiceException instead of returning an error result.
        /// </summary>
        public async Task<List<object>> GetObjects(string themaId, List<string> objIds, string objTyp)
        {
            WebServiceResponse response = null;
            var retrycount = 0;
            // Up to five attempts. An exception on attempts one to four waits 500 ms and tries
            // again, so at most two seconds of delay are added; an exception on the fifth attempt
            // is rethrown to the caller.
            while (retrycount < 5)
            {
                var now = DateTime.Now;
                try
                {
                    retrycount++;
                    response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetObjects",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sObjIds", string.Join("|", objIds)),
                            new KeyValuePair<string, string>("sObjType", objTyp)
                            );
                    break;
                }
                catch (Exception e)
                {
                    if (retrycount == 5)
                        throw;
                    else
                        await Task.Delay(500);
                }
            }
            // An error reply after a successful send is not retried; it becomes a
            // WebServiceException at once.
            if (response.HasError())
                throw new WebServiceException(response.ErrorText);

            IEnumerable<XText> datenSection = response.Content.Root.DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "string").Cast<XText>();

            // An empty reply also counts as failure, and the exception message lists the requested
            // ids joined with '|'.
            if (datenSection == null || datenSection.Count() == 0)
                throw new WebServiceException("Die angeforderten Objekte konnten nicht geliefert werden: " + String.Join("|", objIds));

            List<string[]> splittedResults = datenSection?.Select(a => a.Value).ToList().Select(a => a.Split('|')).ToList();

            List<Object> result = new List<Object>();
            foreach (var splittedResult in splittedResults)
            {
                // AddRange is used because one row can produce several objects; a Video row yields
                // up to three. themaId is passed so Kapitel and theory chapter rows get their
                // theme id.
                result.AddRange(this.ConvertToObject(splittedResult, themaId));
            }

            return result;
        }

        /// <summary>
        /// A failed request returns an empty result object, while a missing result text returns
        /// null. The text must hold at least ten '|' fields: the theme id, then nine counts in the
        /// order assigned below. Fewer fields throw IndexOutOfRangeException.
        /// </summary>
        public async Task<WebServiceGetFragenkatalogInfoResult> GetFragenkatalogInfo(string themaId)
        {
            WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetFragenkatalogInfo",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sThemaId", themaId)
            );

            if (response.HasError())
                return new WebServiceGetFragenkatalogInfoResult();

            XText datenSection = response.Content.Root
                .DescendantNodes().Where(x => x is XText && x.Parent.Name.LocalName == "GetFragenkatalogInfoResult").Cast<XText>().FirstOrDefault();

            if (datenSection == null)
                return null;

            string[] splittedResult = datenSection.Value.Split('|');

            return new WebServiceGetFragenkatalogInfoResult
            {
                ThemaId = splittedResult[0],
                Kapitelanzahl = Convert.ToInt32(splittedResult[1]),
                Unterkapitelanzahl = Convert.ToInt32(splittedResult[2]),
                Fragenanzahl = Convert.ToInt32(splittedResult[3]),
                Antwortanzahl = Convert.ToInt32(splittedResult[4]),
                Antwortauswahlanzahl = Convert.ToInt32(splittedResult[5]),
                Bilderanzahl = Convert.ToInt32(splittedResult[6]),
                Videoanzahl = Convert.ToInt32(splittedResult[7]),
                Dateianzahl = Convert.ToInt32(splittedResult[8]),
                Theorieanzahl = Convert.ToInt32(splittedResult[9])
            };
        }

        /// <summary>
        /// Maps one split row to entities according to its first field, the row type. Most types
        /// add one object, a Video row adds up to three, and an unknown type adds none. Field
        /// positions are fixed per type, and optional trailing fields are read only when the row is
        /// long enough. Any exception while reading a known type is reported with the raw row and
        /// then rethrown.
        /// </summary>
        public List<object> ConvertToObject(string[] splittedResult, string themaId)
        {
            var Result = new List<object>();

            try
            {
                string type = splittedResult[0];
                switch (type)
                {
                    case "Thema":
                        // The stored theme is looked up first, so Gebiet_id and Mandant_id can
                        // fall back to the local values when the row has no more than 18 or 19
                        // fields.
                        var oldthema = BueffelnHelper.GetService<IThemaAccess>().GetThema(splittedResult[1]);

                        // Boolean flags are stored as 1 or 0, and LastUpdate is converted from the
                        // web service format to the app's date string. Fields 17 to 22 are
                        // optional and default to "", the stored theme's values, false or 0.
                        Result.Add(new Thema()
                        {
                            obj_id = splittedResult[1],
                            Bezeichnung = Decode(splittedResult[2], Encoding.UTF8),
                            Beschreibung = Decode(splittedResult[3], Encoding.UTF8),
                            IPhoneTitel = Decode(splittedResult[4], Encoding.UTF8),
                            IPhoneBeschreibung = Decode(splittedResult[5], Encoding.UTF8),
                            Copyright = Decode(splittedResult[6], Encoding.UTF8),
                            ServiceEmail = Decode(splittedResult[7], Encoding.UTF8),
                            PruefungAktiv = bool.Parse(splittedResult[8]) ? 1 : 0,
                            PruefungDauer = int.Parse(splittedResult[9]),
                            PruefungKapitelweise = bool.Parse(splittedResult[10]) ? 1 : 0,
                            PruefungAnzFragen = int.Parse(splittedResult[11]),
                            PruefungKorrekt = int.Parse(splittedResult[12]),
                            PruefungKorrektProz = int.Parse(splittedResult[13]),
                            PruefungBeschreibung = Decode(splittedResult[14], Encoding.UTF8),
                            InAppId = Decode(splittedResult[15], Encoding.UTF8),
                            LastUpdate = splittedResult[16].ToDateTimeWebServiceFormat().ToBueffelnDateFormat(),
                            GruppenKz = splittedResult.Length > 17 ? Decode(splittedResult[17], Encoding.UTF8) : "",
                            Gebiet_id = splittedResult.Length > 18 ? splittedResult[18] : oldthema != null ? oldthema.Gebiet_id : "",
                            Mandant_id = splittedResult.Length > 19 ? splittedResult[19] : oldthema != null ? oldthema.Mandant_id : "",
                            AppKostenlos = splittedResult.Length > 20 ? bool.Parse(splittedResult[20]) : false,
                            WerbungIntervall = splittedResult.Length > 21 ? int.Parse(splittedResult[21]) : 0,
                            PruefungAbLernstand = splittedResult.Length > 22 ? int.Parse(splittedResult[22]) : 0,
                        });
                        break;
                    case "Kapitel":
                        // thema_id comes from the parameter, not from the row, so a call without a
                        // theme id leaves it null.
                        Result.Add(new Bueffeln.Dtos.Database.Kapitel()
                        {
                            obj_id = splittedResult[1],
                            Nr = int.Parse(splittedResult[2]),
                            Bezeichnung = Decode(splittedResult[3], Encoding.UTF8),
                            IsMitUnterkapiteln = bool.Parse(splittedResult[4]),
                            IsPruefung = bool.Parse(splittedResult[5]) ? 1 : 0,
                            PruefungAnzFragen = int.Parse(splittedResult[6]),
                            PruefungKorrekt = int.Parse(splittedResult[7]),
                            IsProbekapitel = bool.Parse(splittedResult[8]),
                            IsPruefungOnly = bool.Parse(splittedResult[9]),
                            IsAktiv = bool.Parse(splittedResult[10]),
                            InAppId = splittedResult[11],
                            thema_id = themaId,
                        });
                        break;
                    case "Gebiet":
                        // Gebiet and Mandant rows share one layout: id, Base64 name, icon id.
                        Result.Add(new Gebiet()
                        {
                            obj_id = splittedResult[1],
                            Bezeichnung = Decode(splittedResult[2], Encoding.UTF8),
                            Icon_id = splittedResult[3]
                        });
                        break;
                    case "Mandant":
                        Result.Add(new Mandant()
                        {
                            obj_id = splittedResult[1],
                            Bezeichnung = Decode(splittedResult[2], Encoding.UTF8),
                            Icon_id = splittedResult[3]
                        });
                        break;
                    case "Unterkapitel":
                        Result.Add(new Bueffeln.Dtos.Database.Unterkapitel()
                        {
                            obj_id = splittedResult[1],
                            kapitel_id = splittedResult[2],
                            Nr = int.Parse(splittedResult[3]),
                            Bezeichnung = Decode(splittedResult[4], Encoding.UTF8),
                            IsProbekapitel = bool.Parse(splittedResult[5]),

                        });
                        break;
                    case "Frage":

                        // Only the listed positions are read. theorie_id is optional at position
                        // 20 and stays null when absent.
                        Result.Add(new Bueffeln.Dtos.Database.Frage()
                        {
                            obj_id = splittedResult[1],
                            thema_id = splittedResult[2],
                            kapitel_id = splittedResult[3],
                            unterkapitel_id = splittedResult[4],
                            Nr = int.Parse(splittedResult[5]),
                            Fragentext = Decode(splittedResult[6], Encoding.UTF8),
                            Hinweis = Decode(splittedResult[10], Encoding.UTF8),
                            IsMultipleChoice = bool.Parse(splittedResult[13]),
                            Punkte = int.Parse(splittedResult[14]),
                            IsGrundstoff = bool.Parse(splittedResult[15]),
                            IsMultipleChoiceExt = bool.Parse(splittedResult[16]),
                            OrgId = Decode(splittedResult[17], Encoding.UTF8),
                            MultipleChoiceExtAnz = int.Parse(splittedResult[18]),
                            Fragentyp = (FragenTyp)int.Parse(splittedResult[19]),
                            theorie_id = splittedResult.Length > 20 ? splittedResult[20] : null,

                        });
                        break;
                    case "Antwort":
                        // An empty Zuordnung field becomes 0; otherwise the field is
                        // Base64-decoded first, so "Mw==" gives 3.
                        Result.Add(new Antwort()
                        {
                            obj_id = splittedResult[1],
                            frage_id = splittedResult[2],
                            Nr = int.Parse(splittedResult[3]),
                            Antworttext = Decode(splittedResult[4], Encoding.UTF8),
                            Zuordnung = int.Parse(String.IsNullOrEmpty(splittedResult[6]) ? "0" : Decode(splittedResult[6], Encoding.UTF8)),
                            IsKorrekt = bool.Parse(splittedResult[7]),
                            Hinweis = Decode(splittedResult[8], Encoding.UTF8),
                        });
                        break;
                    case "AntwortAuswahl":
                        Result.Add(new Bueffeln.Dtos.Database.AntwortAuswahl()
                        {
                            obj_id = splittedResult[1],
                            antwort_id = splittedResult[2],
                            AntwortSet = int.Parse(splittedResult[3]),
                            Nr = int.Parse(splittedResult[4]),
                            Text = Decode(splittedResult[5], Encoding.UTF8),
                            Hinweis = Decode(splittedResult[6], Encoding.UTF8),
                        });
                        break;
                    case "Bild":
                        // Image data is Base64 at position 9, and theorie_id is optional at
                        // position 10.
                        Result.Add(new Bueffeln.Dtos.Database.Bild()
                        {
                            obj_id = splittedResult[1],
                            frage_id = splittedResult[2],
                            antwort_id = splittedResult[3],
                            ContentType = splittedResult[5],
                            Filename = splittedResult[6],
                            Daten = Convert.FromBase64String(splittedResult[9]),
                            theorie_id = splittedResult.Length > 10 ? splittedResult[10] : "",
                        });
                        break;
                    case "Datei":
                        // Unlike Bild, the data sits at position 7 and theorie_id at position 8 is
                        // required.
                        Result.Add(new Bueffeln.Dtos.Database.Datei()
                        {
                            obj_id = splittedResult[1],
                            frage_id = splittedResult[2],
                            antwort_id = splittedResult[3],
                            ContentType = splittedResult[5],
                            Filename = splittedResult[6],
                            Daten = Convert.FromBase64String(splittedResult[7]),
                            theorie_id = splittedResult[8],

                        });
                        break;
                    case "Video":
                        // A Video row carries the video file and optionally a preview image. The
                        // preview Bild is added only for rows longer than 12 fields, using
                        // positions 11, 13, 14 and 17. The Datei uses positions 4, 6, 7 and 10,
                        // and the Video links both through datei_id and vorschaubild_id.
                        if (splittedResult.Length > 12)
                        {
                            Result.Add(new Bueffeln.Dtos.Database.Bild()
                            {
                                obj_id = splittedResult[11],
                                video_id = splittedResult[1],
                                ContentType = splittedResult[13],
                                Filename = splittedResult[14],
                                Daten = Convert.FromBase64String(splittedResult[17]),
                            });
                        }
                        Result.Add(new Bueffeln.Dtos.Database.Datei()
                        {
                            obj_id = splittedResult[4],
                            ContentType = splittedResult[6],
                            Filename = splittedResult[7],
                            Daten = Convert.FromBase64String(splittedResult[10]),
                        });
                        // Name reuses the Datei file name at position 7. vorschaubild_id needs
                        // more than 11 fields, and theorie_id needs more than 18.
                        Result.Add(new Bueffeln.Dtos.Database.Video()
                        {
                            obj_id = splittedResult[1],
                            frage_id = splittedResult[2],
                            antwort_id = splittedResult[3],
                            datei_id = splittedResult[4],
                            Name = splittedResult[7],
                            Height = int.Parse(splittedResult[8]),
                            Width = int.Parse(splittedResult[9]),
                            theorie_id = splittedResult.Length > 18 ? splittedResult[18] : "",
                            vorschaubild_id = splittedResult.Length > 11 ? splittedResult[11] : null,

                        });
                        break;
                    case "Legal":
                        // Here the text field is decoded as is; GetLegalsResult removes "Legal"
                        // before decoding.
                        Result.Add(new Bueffeln.Dtos.Database.Legal()
                        {
                            obj_id = splittedResult[1],
                            Bezeichnung = splittedResult[2],
                            Aenderungsdatum = splittedResult[3].ToDateTimeWebServiceFormat().ToUnixTimestamp(),
                            Text = Decode(splittedResult[4], Encoding.UTF8),

                        });
                        break;
                    case "AppIcon":
                        // AppIcon, AppBanner1 and AppBanner2 share the Bild layout with the theme
                        // id at position 2, and Type records which of the three the row was.
                        Result.Add(new Bueffeln.Dtos.Database.Bild()
                        {
                            obj_id = splittedResult[1],
                            thema_id = splittedResult[2],
                            ContentType = splittedResult[5],
                            Filename = splittedResult[6],
                            Daten = Convert.FromBase64String(splittedResult[9]),
                            Type = "AppIcon",

                        });
                        break;
                    case "AppBanner1":
                        Result.Add(new Bueffeln.Dtos.Database.Bild()
                        {
                            obj_id = splittedResult[1],
                            thema_id = splittedResult[2],
                            ContentType = splittedResult[5],
                            Filename = splittedResult[6],
                            Daten = Convert.FromBase64String(splittedResult[9]),
                            Type = "AppBanner1",

                        });
                        break;
                    case "AppBanner2":
                        Result.Add(new Bueffeln.Dtos.Database.Bild()
                        {
                            obj_id = splittedResult[1],
                            thema_id = splittedResult[2],
                            ContentType = splittedResult[5],
                            Filename = splittedResult[6],
                            Daten = Convert.FromBase64String(splittedResult[9]),
                            Type = "AppBanner2",

                        });
                        break;
                    case "Theorie":
                        // Theory entries carry their own theme id and the ids of their theory
                        // chapter and sub-chapter.
                        Result.Add(new Bueffeln.Dtos.Database.Theorie()
                        {
                            obj_id = splittedResult[1],
                            thema_id = splittedResult[2],
                            TheorieKapitelID = splittedResult[3],
                            TheorieUnterkapitelID = splittedResult[4],
                            Nr = int.Parse(splittedResult[5]),
                            Bezeichnung = Decode(splittedResult[6], Encoding.UTF8),
                            Text = Decode(splittedResult[7], Encoding.UTF8),

                        });
                        break;
                    case "TheorieKapitel":
                        // Like Kapitel, the theme id is taken from the parameter.
                        Result.Add(new Bueffeln.Dtos.Database.TheorieKapitel()
                        {
                            obj_id = splittedResult[1],
                            Nr = int.Parse(splittedResult[2]),
                            Bezeichnung = Decode(splittedResult[3], Encoding.UTF8),
                            hasUnterkapitel = bool.Parse(splittedResult[4]),
                            isAktiv = bool.Parse(splittedResult[5]),
                            thema_id = themaId,
                        });
                        break;
                    case "TheorieUnterkapitel":
                        // Oberkapitel holds the id of the parent theory chapter.
                        Result.Add(new Bueffeln.Dtos.Database.TheorieUnterkapitel()
                        {
                            obj_id = splittedResult[1],
                            Oberkapitel = splittedResult[2],
                            Nr = int.Parse(splittedResult[3]),
                            Bezeichnung = Decode(splittedResult[4], Encoding.UTF8),
                            thema_id = themaId,

                        });
                        break;
                    default:
                        try
                        {
                            // An unknown non-empty type is reported and skipped, leaving the
                            // result empty; an empty type, as produced by an empty row string, is
                            // skipped silently. A failure while reporting is swallowed so the loop
                            // in GetObjects continues.
                            if (type != "")
                            { ExceptionHandler.ReportBackgroundException(new Exception("Error im Fragenkatalog"), type); }
                        }
                        catch { }
                        break;
                }
            }
            catch
            {
                // The report joins the row back with '|', so the data appears as received.
                try
                {
                    string errormessage = string.Join("|", splittedResult);

                    // Caps the report at 5000 characters, so a 12,000-character row with image
                    // data is reported as its first 5000.
                    if (errormessage.Length > 5000)
                        errormessage = errormessage.Substring(0, 5000);

                    ExceptionHandler.ReportBackgroundException(new Exception(string.Format("ThemaId: '{0}', DataLength: {1}, Data: '{2}'", themaId, splittedResult.Length, errormessage)), "Fehler in WebServiceAccess => ConvertToObject");
                }
                catch (Exception)
                {
                    // If building or sending the full report fails, only the theme id and field
                    // count are reported; a failure there is reported as an error in the error
                    // handling itself.
                    try
                    {
                        ExceptionHandler.ReportBackgroundException(new Exception(string.Format("ThemaId: '{0}', DataLength: {1}", themaId, splittedResult.Length)), "Fehler in WebServiceAccess => ConvertToObject");
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.ReportBackgroundException(e, "Fehler in Fehlerbehandlung WebServiceAccess => ConvertToObject");
                    }
                }
                // Rethrows the original exception after reporting, so one bad row fails the whole
                // GetObjects or GetGebiete call.
                throw;
            }

            return Result;
        }

        /// <summary>
        /// Translates the store into the device type that callers send as iDevice by its integer
        /// value; any store not listed maps to Unknown.
        /// </summary>
        private WebServiceDeviceType StoreNameToWebServiceDeviceType(Store store)
        {
            switch (store)
            {
                case Store.NotUsedInAndroid:
                    return WebServiceDeviceType.Unknown;
                case Store.GooglePlayStore:
                    return WebServiceDeviceType.Android;
                case Store.Microsoft:
                    return WebServiceDeviceType.iOS;
                case Store.Apple:
                    return WebServiceDeviceType.iOS;
                case Store.AmazonAppstore:
                    return WebServiceDeviceType.Desktop;
                case Store.HuaweiAppGallery:
                    return WebServiceDeviceType.Windows;
                default:
                    return WebServiceDeviceType.Unknown;
            }
        }

        #endregion

        #region IN CONN (could be improved together)

        /// <summary>
        /// User name and password are sent Base64-encoded, and the trimmed reply text is returned
        /// unchanged for the caller to interpret. Any exception, including a lost connection,
        /// yields an empty string.
        /// </summary>
        public async Task<string> IsLoginCorrect(string user, string pass)
        {
            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_AppLogin", new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUsr", Encode(user)),
                            new KeyValuePair<string, string>("sPwd", Encode(pass))
                );

                return response.Content.Root.Value.Trim();
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Returns the trimmed reply text, or "FALSE" when any exception occurs.
        /// </summary>
        public async Task<string> IsTester()
        {
            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_IsTester",
                    new KeyValuePair<string, string>("sAT", GetAppToken()),
                    new KeyValuePair<string, string>("sUT", GetUserToken())
                );

                return response.Content.Root.Value.Trim();
            }
            catch { return "FALSE"; }
        }

        /// <summary>
        /// All three credentials are Base64-encoded. The method returns true only when the reply
        /// text is exactly "Ok", and false on any other text or on any exception.
        /// </summary>
        public async Task<bool> PasswortAendern(string userOrEmail, string pwdOld, string pwdNew)
        {
            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_PasswortAendern",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sUserOrEmail", Encode(userOrEmail)),
                            new KeyValuePair<string, string>("sPwdOld", Encode(pwdOld)),
                            new KeyValuePair<string, string>("sPwdNew", Encode(pwdNew))
                );

                return (response.Content.Root.Value == "Ok") ? true : false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Caches the account's e-mail in app properties for one hour, measured in UTC. For
        /// example, a refresh 30 minutes ago returns the cached value without a request, and one
        /// two hours ago triggers UT_GetEmail.
        /// </summary>
        public async Task<string> GetEMailCashed()
        {
            DateTime lastSyncDate = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<DateTime>("email_refreshInterval");
            if (DateTime.UtcNow.Subtract(lastSyncDate).TotalHours > 1)
            {

                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_GetEmail",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken())
                );

                // On a failed request the cached value is returned and the refresh time is left
                // unchanged, so the next call tries again.
                if (response.HasError())
                    return BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<string>("email_cashed");

                var email = response.Content.Root.Value.Trim();

                // The new address is stored first and the refresh time second, both in UTC to
                // match the comparison above.
                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("email_cashed", email);
                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("email_refreshInterval", DateTime.UtcNow);
                return email;
            }
            else
                return BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<string>("email_cashed");

        }

        /// <summary>
        /// Only the password is Base64-encoded; the new address is sent as plain text. The method
        /// returns true only for an exact "Ok" reply.
        /// </summary>
        public async Task<bool> EMailAendern(string pwd, string emailNew)
        {
            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SetEmail",
                            new KeyValuePair<string, string>("sAT", GetAppToken()),
                            new KeyValuePair<string, string>("sUT", GetUserToken()),
                            new KeyValuePair<string, string>("sPwd", Encode(pwd)),
                            new KeyValuePair<string, string>("sEmail", emailNew)
                );

                return (response.Content.Root.Value == "Ok") ? true : false;
            }
            catch { return false; }
        }

        /// <summary>
        /// The Mandant is this app's configured subdomain. Login name and password are
        /// Base64-encoded, while e-mail and newsletter are sent plain. The trimmed reply is
        /// returned for the caller to interpret.
        /// </summary>
        public async Task<string> RegisterUser(string benutzername, string email, string pw, string newsletter)
        {
            string mandant = BueffelnHelper.Config().Subdomain();

            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_RegisterUser",
                    new KeyValuePair<string, string>("sAT", GetAppToken()),
                    new KeyValuePair<string, string>("sMandant", mandant),
                    new KeyValuePair<string, string>("sLoginName", Encode(benutzername)),
                    new KeyValuePair<string, string>("sEmail", email),
                    new KeyValuePair<string, string>("sPwd", Encode(pw)),
                    new KeyValuePair<string, string>("sNewsletter", newsletter)
                );
                return response.Content.Root.Value.Trim();
            }
            catch (ConnectionNotPossibleException)
            {
                // A connection failure returns the translated connection-error text instead of an
                // "Error:" string.
                return BueffelnHelper.Translate("PO_VerbindungsfehlerText");
            }
            catch (Exception e)
            {
                // Any other exception is reported and turned into a fixed message that starts with
                // "Error:".
                ExceptionHandler.ReportBackgroundException(e, "Fehler in WebserviceAccess, User konnte nicht Registriert werden => RegisterUser");
                return "Error: Registrierung konnte nicht durchgeführt werden!";
            }
        }

        public async Task<bool> LoeschenUser()
        {
            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_DeleteUser",
                    new KeyValuePair<string, string>("sAT", GetAppToken()),
                    new KeyValuePair<string, string>("sUT ", GetUserToken())
                );

                // The reply is trimmed before the comparison, so "Ok" with surrounding whitespace
                // still counts as success; any exception gives false.
                return (response.Content.Root.Value.Trim() == "Ok") ? true : false;
            }
            catch { return false; }
        }

        public async Task<string> PasswortVergessen(string userOrEmail)
        {
            try
            {
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_PasswortVergessen",
                    new KeyValuePair<string, string>("sAT", GetAppToken()),
                    new KeyValuePair<string, string>("sUserOrEmail ", Encode(userOrEmail))
                );
                // Returns the server's trimmed reply. Exceptions are reported and turned into a
                // fixed message starting with "Error:".
                return response.Content.Root.Value.Trim();
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "Fehler in WebserviceAccess, Passwort konnte nicht zurück gesetzt werden => PasswortVergessen");
                return "Error: Passwort vergessen konnte nicht durchgeführt werden!";
            }
        }

        public async Task<string> SetThemaAbo(string sThemaId, bool bAbo)
        {
            try
            {
                // bAbo is sent as "true" or "false". An error reply and an exception both produce
                // the same fixed "Error:" message, and only the exception is reported.
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("UT_SetThemaAbo",
                    new KeyValuePair<string, string>("sAT", GetAppToken()),
                    new KeyValuePair<string, string>("sUT", GetUserToken()),
                    new KeyValuePair<string, string>("sThemaId ", sThemaId),
                    new KeyValuePair<string, string>("bAbo ", bAbo ? "true" : "false")
                );
                if (response.HasError())
                    return "Error: ThemaAbo setzen konnte nicht durchgeführt werden!";

                return response.Content.Root.Value.Trim();
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "Fehler in WebserviceAccess, ThemaAbo konnte nicht zurück gesetzt werden => SetThemaAbo");
                return "Error: ThemaAbo setzen konnte nicht durchgeführt werden!";
            }
        }

        public async Task<string> RegisterUserAltaro(string altaroNr, string email, string pw, string nachname, string vorname, string standort, string ausbildungstyp, string beruf, string start)
        {
            try
            {
                // Mandant is fixed to "Altaro". Only the password is Base64-encoded; the other
                // fields are sent as plain text, and the trimmed reply is returned.
                WebServiceResponse response = await BueffelnHelper.GetService<IWebServiceConnector>().SendRequest("AT_RegisterUserAltaro",
                    new KeyValuePair<string, string>("sAT", GetAppToken()),
                    new KeyValuePair<string, string>("sMandant", "Altaro"),
                    new KeyValuePair<string, string>("sAltaroNr", altaroNr),
                    new KeyValuePair<string, string>("sEmail", email),
                    new KeyValuePair<string, string>("sPwd", Encode(pw)),
                    new KeyValuePair<string, string>("sNachname", nachname),
                    new KeyValuePair<string, string>("sVorname", vorname),
                    new KeyValuePair<string, string>("sStandort", standort),
                    new KeyValuePair<string, string>("sAusbildungstyp", ausbildungstyp),
                    new KeyValuePair<string, string>("sBeruf", beruf),
                    new KeyValuePair<string, string>("sStart", start)
                );
                return response.Content.Root.Value.Trim();
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "Fehler in WebserviceAccess, User konnte nicht Registriert werden => RegisterUserAltaro");
                return "Error: Registrierung konnte nicht durchgeführt werden!";
            }
        }

        #endregion
    }
}

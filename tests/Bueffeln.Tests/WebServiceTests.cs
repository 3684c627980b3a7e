/*
 * Exercises the app's web-service client against the in-process study service that TestApp shares
 * across all tests. Each test registers its own user and makes topic names from it, so tests do
 * not collide in the shared service. The constructor saves the app's current account and Dispose
 * restores it, because logging in and setting Token replace the account the client uses for its
 * calls. One test follows score sync between two logins of one user. The other changes a private
 * topic and checks the last-update time, the change log, object fetch and the compressed download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Bueffeln.Dtos;
using System.Threading;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Logic;
using Bueffeln.Logic;
using Bueffeln.Shared;
using Bueffeln.WebService;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The app's WebServiceAccess and WebServiceConnector against the study service stand-in,
    /// started in-process.
    /// </summary>
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// The topic id the score sync test is keyed by.
        /// </summary>
        const string ErsteHilfe = "17f86ce2-063f-4873-a998-f1d22766eb89";

        /// <summary>
        /// This is the one service shared by all tests, not a fresh one per test.
        /// </summary>
        readonly StudyService service = TestApp.Service;
        /// <summary>
        /// xUnit creates a new test class instance per test, so each test gets its own client.
        /// </summary>
        readonly WebServiceAccess access = new WebServiceAccess();
        // Each test has its own account in the shared service; the app's account is given back after it.
        readonly string user = "ws" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly AccountInfo account;

        public WebServiceTests()
        {
            // Touching TestApp runs its static start-up, so the service listens and the app's
            // services exist before GetService is called.
            TestApp.Start();
            account = BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true);
        }

        public void Dispose()
        {
            // Puts back the account saved in the constructor, so later tests and the app see the
            // original login.
            BueffelnHelper.GetService<IAccountHelper>().SetAccountData(account.Username, account.Token);
        }

        /// <summary>
        /// This is write-only: setting it makes the following client calls act as the login that
        /// owns that token.
        /// </summary>
        string Token
        {
            set => BueffelnHelper.GetService<IAccountHelper>().SetAccountData(user, value);
        }

        /// <summary>
        /// Each successful login yields a new token, which stands for a separate device. The call
        /// blocks on .Result.
        /// </summary>
        string Login(string user, string pwd)
        {
            string token = access.IsLoginCorrect(user, pwd).Result;
            BueffelnHelper.GetService<IAccountHelper>().SetAccountData(user, token);
            return token;
        }

        [Fact]
        public void ScoreSyncReturnsOnlyWhatOtherDevicesSentSinceLastSync()
        {
            access.RegisterUser(user, user + "@example.org", "geheim1", "0").Wait();
            string deviceA = Login(user, "geheim1");
            string deviceB = Login(user, "geheim1");

            Token = deviceA;
            var sentByA = access.SyncScoresAsync(ErsteHilfe, new List<Score> { new Score { frage_id = "eh-f1", SaveTime = 100, ScoreVal = 1 } }, new DateTime(2000, 1, 1)).Result;
            // A is the first to send, so there is nothing from others to return.
            Assert.Empty(sentByA.Item2);

            Token = deviceB;
            // An old last-sync date with nothing to send makes B receive A's score, formatted as
            // "eh-f1|100|1".
            var firstSyncOfB = access.SyncScoresAsync(ErsteHilfe, new List<Score>(), new DateTime(2000, 1, 1)).Result;
            Assert.Equal(WebServiceSyncResultType.Successful, firstSyncOfB.Item1.Type);
            Assert.Equal("eh-f1|100|1", string.Join("|", firstSyncOfB.Item2.Select(a => a.frage_id + "|" + a.SaveTime + "|" + a.ScoreVal)));

            DateTime lastSync = access.GetServerTimeAsync().Result;
            // With the current server time as the last sync, nothing is newer, so the type is
            // NothingToDo.
            Assert.Equal(WebServiceSyncResultType.NothingToDo, access.SyncScoresAsync(ErsteHilfe, new List<Score>(), lastSync).Result.Item1.Type);
        }

        [Fact]
        public void ChangedQuestionShowsInLastUpdateChangeLogObjectsAndDownload()
        {
            // A topic of this test's own, so the shared service's catalogue stays as seeded.
            string thema = "thema-" + user;
            // The pipe-separated rows, with the object type in the first field, seed a topic with
            // one chapter and three questions that have one answer each.
            service.SetRow(thema, "Thema|" + thema + "|Testthema|Nur für diesen Test.|Testthema|Test|Studyservice|service@studyservice.example|false|10|false|4|3|75||test|-||8b18baca-d7d0-4aee-ac03-3a6c743fc705||true|3|0");
            service.SetRow(thema, "Kapitel|" + thema + "-k1|1|Eins|false|true|2|1|true|false|true|");
            foreach (int nr in new[] { 1, 2, 3 })
            {
                service.SetRow(thema, $"Frage|{thema}-f{nr}|{thema}|{thema}-k1||{nr}|Frage {nr}?||||Hinweis|||true|1|true|false|T-{nr}|0|1|");
                service.SetRow(thema, $"Antwort|{thema}-a{nr}|{thema}-f{nr}|1|Ja|||true|");
            }
            // The finally block removes the topic even when an assertion fails.
            try
            {
                DateTime before = access.GetLastUpdateAsync(thema).Result;
                // Waits over a second, so the edits below carry times later than before.
                Thread.Sleep(1100);
                service.SetRow(thema, $"Frage|{thema}-f1|{thema}|{thema}-k1||1|Neuer Text?||||Hinweis|||true|1|true|false|T-1|0|1|");
                // Deleting question f2 also logs the deletion of its answer a2, as the expected
                // change list shows.
                service.DeleteRow(thema, "Frage", thema + "-f2");

                Assert.True(access.GetLastUpdateAsync(thema).Result > before);
                // Stripping the topic name leaves only the suffix, for example
                // "thema-wsab12cd34-f1" becomes "-f1".
                var changes = access.GetChangeLogAsync(thema, before).Result.Changelogs.Select(a => a.ObjType + "|" + a.ChangeType + "|" + a.ObjId.Replace(thema, ""));
                Assert.Equal(new[] { "Frage|E|-f1", "Frage|D|-f2", "Antwort|D|-a2" }, changes);
                Assert.Equal("Neuer Text?", ((Frage)access.GetObjects(thema, new List<string> { thema + "-f1" }, "Frage").Result.Single()).Fragentext);

                // The download holds the rows UT_GetObjects sends, as many as UT_GetFragenkatalogInfo counts.
                var file = access.GetDbFileInfoAsync(thema).Result;
                string[] rows;
                // The download is a gzip of newline-separated rows, and RemoveEmptyEntries drops
                // the empty piece after the final newline.
                using (var gzip = new GZipStream(new HttpClient().GetStreamAsync(file.FilePath).Result, CompressionMode.Decompress))
                    rows = new StreamReader(gzip).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                var info = access.GetFragenkatalogInfo(thema).Result;
                // Three seeded questions minus the deleted f2 leaves 2.
                Assert.Equal(2, info.Fragenanzahl);
                Assert.Equal(info.Fragenanzahl, rows.Count(a => a.StartsWith("Frage|")));
                Assert.Equal(info.Antwortanzahl, rows.Count(a => a.StartsWith("Antwort|")));
            }
            finally
            {
                service.DeleteRow(thema, "Thema", thema);
            }
        }
    }
}

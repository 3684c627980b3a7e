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
        const string ErsteHilfe = "17f86ce2-063f-4873-a998-f1d22766eb89";

        // Configuration and the stored account, as BueffelnConfig.xml and the settings would give them.
        class TestConfig : ConfigurationHandler
        {
            public override string GetConfigNodeValue(string nodeName, bool forceFromBaseConfig = true, Thema thema = null) =>
                nodeName == "WebserviceDomain" ? "http://127.0.0.1:18765/StudyService.asmx" : nodeName == "Version" ? "1.0" : "";
        }

        class TestAccount : IAccountHelper
        {
            public static string Token;
            public AccountInfo GetAccountInfo(bool withToken = false) => new AccountInfo { Username = "tester1", Token = withToken ? Token : null };
            public void SetAccountData(string username, string token) => Token = token;
        }

        readonly StudyService service = new StudyService();
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "webservice-test-" + Guid.NewGuid());
        readonly WebServiceAccess access = new WebServiceAccess();

        public WebServiceTests()
        {
            BueffelnDependencyService.Register("IConfigurationHandler", "", typeof(TestConfig));
            BueffelnDependencyService.Register("IAccountHelper", "", typeof(TestAccount));
            BueffelnDependencyService.Register("IWebServiceAccess", "", typeof(WebServiceAccess));
            BueffelnDependencyService.Register("IWebServiceConnector", "", typeof(WebServiceConnector));
            BueffelnDependencyService.Register("IHttpClientHandler", "", typeof(Bueffeln.Logic.HttpClientHandler));
            CurrentStateHandler.CurrentState.IsConnected = true;
            CurrentStateHandler.CurrentState.WifiEnabled = true;

            service.Start(new Uri(BueffelnHelper.Config().WebserviceDomain()).Port, dataFolder);
        }

        public void Dispose()
        {
            service.Stop();
            Directory.Delete(dataFolder, true);
        }

        string Login(string user, string pwd)
        {
            TestAccount.Token = access.IsLoginCorrect(user, pwd).Result;
            return TestAccount.Token;
        }

        [Fact]
        public void RegisterThenLoginGivesTokenThatUserCallsCarry()
        {
            Assert.Equal("ok", access.RegisterUser("tester1", "tester1@example.org", "geheim1", "0").Result);
            Assert.NotEqual("ok", access.RegisterUser("Tester1", "other@example.org", "geheim2", "0").Result);

            Assert.StartsWith("Error: ", Login("tester1", "falsch"));
            Assert.DoesNotMatch("^Error", Login("tester1", "geheim1"));

            service.SetTester("tester1", true);
            Assert.Equal("TRUE", access.IsTester().Result);
            Assert.True(access.PasswortAendern("tester1", "geheim1", "geheim3").Result);
            Assert.StartsWith("Error: ", Login("tester1", "geheim1"));
            Assert.DoesNotMatch("^Error", Login("tester1", "geheim3"));
        }

        [Fact]
        public void ScoreSyncReturnsOnlyWhatOtherDevicesSentSinceLastSync()
        {
            access.RegisterUser("tester1", "tester1@example.org", "geheim1", "0").Wait();
            string deviceA = Login("tester1", "geheim1");
            string deviceB = Login("tester1", "geheim1");

            TestAccount.Token = deviceA;
            var sentByA = access.SyncScoresAsync(ErsteHilfe, new List<Score> { new Score { frage_id = "eh-f1", SaveTime = 100, ScoreVal = 1 } }, new DateTime(2000, 1, 1)).Result;
            Assert.Empty(sentByA.Item2);

            TestAccount.Token = deviceB;
            var firstSyncOfB = access.SyncScoresAsync(ErsteHilfe, new List<Score>(), new DateTime(2000, 1, 1)).Result;
            Assert.Equal(WebServiceSyncResultType.Successful, firstSyncOfB.Item1.Type);
            Assert.Equal("eh-f1|100|1", string.Join("|", firstSyncOfB.Item2.Select(a => a.frage_id + "|" + a.SaveTime + "|" + a.ScoreVal)));

            DateTime lastSync = access.GetServerTimeAsync().Result;
            Assert.Equal(WebServiceSyncResultType.NothingToDo, access.SyncScoresAsync(ErsteHilfe, new List<Score>(), lastSync).Result.Item1.Type);
        }

        [Fact]
        public void ChangedQuestionShowsInLastUpdateChangeLogObjectsAndDownload()
        {
            DateTime before = access.GetLastUpdateAsync(ErsteHilfe).Result;
            Thread.Sleep(1100);
            service.SetRow(ErsteHilfe, "Frage|eh-f1|" + ErsteHilfe + "|eh-k1||1|Neuer Text?||||Hinweis|||true|1|true|false|EH-1|0|1|eh-t1");
            service.DeleteRow(ErsteHilfe, "Frage", "eh-f2");

            Assert.True(access.GetLastUpdateAsync(ErsteHilfe).Result > before);
            var changes = access.GetChangeLogAsync(ErsteHilfe, before).Result.Changelogs.Select(a => a.ObjType + "|" + a.ChangeType + "|" + a.ObjId);
            Assert.Equal(new[] { "Frage|E|eh-f1", "Frage|D|eh-f2", "Antwort|D|eh-a4", "Antwort|D|eh-a5" }, changes);
            Assert.Equal("Neuer Text?", ((Frage)access.GetObjects(ErsteHilfe, new List<string> { "eh-f1" }, "Frage").Result.Single()).Fragentext);

            // The download holds the rows UT_GetObjects sends, as many as UT_GetFragenkatalogInfo counts.
            var file = access.GetDbFileInfoAsync(ErsteHilfe).Result;
            string[] rows;
            using (var gzip = new GZipStream(new HttpClient().GetStreamAsync(file.FilePath).Result, CompressionMode.Decompress))
                rows = new StreamReader(gzip).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var info = access.GetFragenkatalogInfo(ErsteHilfe).Result;
            Assert.Equal(3, info.Fragenanzahl);
            Assert.Equal(info.Fragenanzahl, rows.Count(a => a.StartsWith("Frage|")));
            Assert.Equal(info.Antwortanzahl, rows.Count(a => a.StartsWith("Antwort|")));
        }
    }
}

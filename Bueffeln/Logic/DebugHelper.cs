/*
 * Runs text commands for development and support. RunDevCommand matches a command string and
 * either calls a service fetched through BueffelnHelper.GetService or one of the private helpers
 * here. It returns true when it handled the command. The helpers create synthetic learning history
 * (scores, remembered questions, update-date marks), build pipe-separated protocol texts of scores
 * or question order and send them through the web service, or drive the GUI through a fixed
 * sequence of views to collect screenshots into an email. No state is kept between calls, and
 * every step looks up its services again.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Logic;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
	public class DebugHelper : IDebugHelper
	{
		/// <summary>
		/// Tests the command against fixed names in order, and the first match runs. Only
		/// dev_crdata and dev_queryprop are matched by prefix; every other name must match exactly,
		/// with the same case. A command that matches nothing falls through to the final false.
		/// </summary>
		public virtual bool RunDevCommand(string command)
		{
			//dev_crdata count
			if (command.StartsWith("dev_crdata"))
			{
				// Tokens after the command name, split on spaces with empty entries dropped.
				// "dev_crdata 12" yields ["12"] and generates 12 days. "dev_crdata" or "dev_crdata
				// abc" fails the parse and uses the default of 8 days. The prefix test also
				// accepts names such as "dev_crdatax", which then also get the default.
				string[] filterString = command.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
				int target;
				if (filterString.Length >= 1 && int.TryParse(filterString[0], out target))
				{
					LernstandErzeugen(target);
				}
				else
				{
					LernstandErzeugen();
				}
				return true;
			}
			//dev_crscreens
			if (command == "dev_crscreens")
			{
				ScreenshotsErzeugen();
				return true;
			}
			//dev_recalctw
			if (command == "dev_recalctw")
			{
				RecalcTageswerte();
				return true;
			}
			//dev_throwtestexception
			if (command == "dev_throwtestexception")
			{
				ThrowTestException();
				return true;
			}
			//dev_mcanswers
			if (command == "dev_mcanswers")
			{
				BueffelnHelper.GetService<IDebugHelperAccess>().MarkCorrectAnswers();
				return true;
			}
			//dev_rmcanswers
			if (command == "dev_rmcanswers")
			{
				BueffelnHelper.GetService<IDebugHelperAccess>().RemoveMarkerCorrectAnswers();
				return true;
			}
			//dev_db
			if (command == "dev_db")
			{
				string dbName = BueffelnHelper.GetService<IConfigurationHandler>().GetDbName();
				// Copies the database file named by the configuration into the device's download
				// folder.
				BueffelnHelper.GetService<IFileHandler>().Copy(dbName, BueffelnHelper.GetService<IFileHandler>().GetDownloadFolder());
				return true;
			}
			//dev_getdbfolderinfo
			if (command == "dev_getdbfolderinfo")
			{
				var info = BueffelnHelper.GetService<IFileHandler>().GetDbFolderInfo();
				BueffelnHelper.GetService<IGuiDebugHelper>().ShowMessage(info);
				return true;
			}
			//dev_resetiaps
			if (command == "dev_resetiaps")
			{
				// Clearing the stored purchase keys leaves GetSettingsPurchasedIAPKeys returning
				// only its fixed keys.
				BueffelnHelper.GetSettings().InAppPurchases = string.Empty;
				return true;
			}
			//dev_showiaps
			if (command == "dev_showiaps")
			{
				var info = BueffelnHelper.GetService<IInAppPurchaseHandler>().GetProductsInfo();
				BueffelnHelper.GetService<IGuiDebugHelper>().ShowMessage(info);
				return true;
			}
			//dev_sendscores
			if (command == "dev_sendscores")
			{
				SendScores();
				return true;
			}
			//dev_sendfr
			if (command == "dev_sendfr")
			{
				SendFragenreihenfolge();
				return true;
			}
			//dev_queryprop
			if (command.StartsWith("dev_queryprop "))
			{
				try
				{
					// Everything after the prefix and its single space is the key, so
					// "dev_queryprop Foo" queries "Foo". A null value is shown as an empty string,
					// and any exception is swallowed without a message while the command still
					// counts as handled.
					var prop = command.Substring("dev_queryprop ".Length);
					var value = (BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue(prop) ?? "").ToString();
					BueffelnHelper.GetService<IGuiDebugHelper>().ShowMessage("Value for key '" + prop + "': '" + value + "'");
				}
				catch (Exception)
				{
				}
				return true;
			}
			//dev_getaccountdataoldapp
			if (command == "dev_getaccountdataoldapp")
			{
				try
				{
					var oldSyncData = BueffelnHelper.GetService<IApplicationHandler>().LoadOldAppWebSyncData();
					// The report only states whether a password is present ("ja"/"nein"), never
					// the password itself.
					var dbg = "LastSyncDate: " + oldSyncData.LastSyncDate + "\n" +
						"LastSyncUser: " + oldSyncData.LastSyncUser + "\n" +
						"User: " + oldSyncData.User + "\n" +
						"Passwort vorhanden: " + (string.IsNullOrEmpty(oldSyncData.Password) ? "nein" : "ja");
					BueffelnHelper.GetService<IGuiDebugHelper>().ShowMessage(dbg);
				}
				catch (Exception)
				{
				}
				return true;
			}
			//dev_resetfeedback
			if (command == "dev_resetfeedback")
			{
				BueffelnHelper.GetService<ISettingsHandler>().GetSettings().FeedbackEnabled = true;
				return true;
			}
			//dev_showanr
			if (command == "dev_showanr")
			{
				BueffelnHelper.GetService<IDebugHelperAccess>().ShowAnswerNumber();
				return true;
			}
			//dev_removeanr
			if (command == "dev_removeanr")
			{
				BueffelnHelper.GetService<IDebugHelperAccess>().RemoveAnswerNumber();
				return true;
			}
			//dev_addtestthema
			if (command == "dev_addtestthema")
			{
				// Two topic records with fixed ids under the same area id are inserted through the
				// same path used for web-service data.
				Thema testThema = new Bueffeln.Dtos.Database.Thema()
				{
					obj_id = "4d9f3505-6d35-4fb6-a899-b84040deca17",
					Gebiet_id = "bc195bde-9469-4bab-92b7-8a328df6147d",
					Beschreibung = "FragenkatalogAktualisierenTest",
					Bezeichnung = "FragenkatalogAktualisierenTest",
					Copyright = "FragenkatalogAktualisierenTest"
				};
				BueffelnHelper.GetService<IThemaAccess>().InsertFromWebService(testThema);

				Thema testThema2 = new Bueffeln.Dtos.Database.Thema()
				{
					obj_id = "c0d5353b-9697-46cc-aa4a-65f19bf9e40f",
					Gebiet_id = "bc195bde-9469-4bab-92b7-8a328df6147d",
					Beschreibung = "Beispielfragen",
					Bezeichnung = "Beispielfragen",
					Copyright = "Beispielfragen"
				};
				BueffelnHelper.GetService<IThemaAccess>().InsertFromWebService(testThema2);
				return true;
			}
			//dev_setlastupdate
			if (command == "dev_setlastupdate")
			{
				var aktThema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
				aktThema.LastUpdate = new DateTime(2018, 1, 1).ToBueffelnDateFormat();
				return true;
			}
			//dev_testFB
			if (command == "dev_testFB")
			{
				// Runs in the background, so the command returns true before the sync finishes. On
				// a successful sync, the purchased topic ids are stored ';'-joined in
				// Vollversionen. Afterwards one fixed topic is marked as not free and written
				// back.
				Task.Run(async () =>
				{
					Store storeName = BueffelnHelper.Config().GetStoreName();
					var baIds = GetSettingsPurchasedIAPKeys();
					WebServiceSyncPurchasesResult dataPurchases = await BueffelnHelper.GetService<IWebServiceAccess>().SyncPurchases(storeName, baIds);
					if ((dataPurchases != null) && (dataPurchases.Type == WebServiceSyncResultType.Success))
					{
						BueffelnHelper.GetSettings().Vollversionen = string.Join(";", dataPurchases.PurchasedThemenIds);
					}
					var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema("b1414956-ec6c-470d-82b9-50c5f8044b42");
					thema.AppKostenlos = false;
					BueffelnHelper.GetService<IThemaAccess>().UpdateFromWebService(thema);
				});
				return true;
			}
			//cmd_recalcstatistik
			if (command == "cmd_recalcstatistik")
			{
				BueffelnHelper.GetService<IScoreHandler>().RecalculateFragenScores();
				BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
				return true;
			}
			//cmd_resetscores
			if (command == "cmd_resetscores")
			{
				BueffelnHelper.GetService<IScoreHandler>().ResetScores();
				return true;
			}
			//cmd_resetlastsync
			if (command == "cmd_resetlastsync")
			{
				// Sets the last sync date for the current topic to a fixed early date and clears
				// the sync flag on scores.
				BueffelnHelper.GetService<IWebSyncHandler>().SetLastSyncDate(new DateTime(2000, 1, 1), BueffelnHelper.GetService<IThemaAccess>().GetThema(false).obj_id);
				BueffelnHelper.GetService<IScoreAccess>().ResetSyncFlag();
				return true;
			}
			//cmd_info
			if (command == "cmd_info")
			{
				// Device information and the current app state are joined with a line break into
				// one message.
				var info = DeviceInformationHandler.GetDeviceInformationString() + "\n" + CurrentStateHandler.GetCurrentStateString();
				BueffelnHelper.GetService<IGuiDebugHelper>().ShowMessage(info);
				return true;
			}
			//cmd_adsize
			if (command == "cmd_adsize")
			{
				BueffelnHelper.GetService<IWerbelinkHandler>().SetShowAdSize(true);
			}
			return false;
		}

		/// <summary>
		/// Splits the stored purchase string on ';' and drops empty entries. When filterPrefix is
		/// given, only keys starting with it are kept. A fixed key is then always appended. Because
		/// that key is appended before the Contains check, the check always holds, so a second
		/// fixed key is always added as well. For example, "a;;b" with no prefix yields a, b and
		/// the two fixed keys.
		/// </summary>
		private List<string> GetSettingsPurchasedIAPKeys(string filterPrefix = null)
		{
			List<string> rv = BueffelnHelper.GetSettings().InAppPurchases.Split(new char[] { ';' })
				.Where(a => !string.IsNullOrEmpty(a) && (string.IsNullOrEmpty(filterPrefix) || a.StartsWith(filterPrefix)))
				.ToList();
			rv.Add("de.callanix.bueffeln.auto.pruefungsmodus");
			if (rv.Contains("de.welberel.auto.sim") ||
				rv.Contains("de.callanix.bueffeln.auto.pruefungsmodus"))
			{
				rv.Add("de.callanix.obdarex.fuehrerscheine.klasseb");
			}
			return rv;
		}
		/// <summary>
		/// Switches the question handler to learning-environment mode, loads the questions and
		/// requests one next question, then reads the handler's list. It mails a table of question
		/// number, follow-up date, score and answer count, and swallows any failure.
		/// </summary>
		private void SendFragenreihenfolge()
		{
			try
			{
				var handler = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();
				BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lernumgebung;
				handler.LoadFragen();
				handler.GetNextFrage();
				List<FrageLernumgebung> frageLernumgebungenMitErfolg = handler.GetFragenLernumgebungForDebugHelper();

				var protokoll = "Nr|Wiedervorlage|Score|Count" + "\n";
				// Only questions that have a follow-up date set, meaning later than
				// DateTime.MinValue, are listed.
				foreach (var frage in frageLernumgebungenMitErfolg.Where(a => a.FollowUpDate > DateTime.MinValue))
				{
					Frage f = BueffelnHelper.GetService<IFrageAccess>().GetFrage(frage.frage_id);
					FrageScore fs = BueffelnHelper.GetService<IFrageScoreAccess>().GetFrageScore(frage.frage_id);
					int c = BueffelnHelper.GetService<IScoreAccess>().GetFrageCount(frage.frage_id);
					// Each row looks like "Nr|dd.MM.yyyy HH:mm:ss|Score|Count", matching the
					// header built above.
					protokoll += string.Format("{0}|{1}|{2}|{3}\n", f.Nr, frage.FollowUpDate.ToFormattedString("dd.MM.yyyy HH:mm:ss"), fs.Score, c);
				}

				string subjectText = "ObdaRex - XamApp - Fragenreihenfolge";
				var x = BueffelnHelper.GetService<IConfigurationHandler>().GetStoreName();
				// Wait blocks until the email call has finished. A failure there surfaces as an
				// AggregateException and lands in the catch below.
				Task.Run(async () =>
				{
					await BueffelnHelper.GetService<IWebServiceAccess>().ProtokollEmailAsync(x, subjectText, protokoll, true);
				}).Wait();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Mails every score returned for web sync, oldest first, as a pipe-separated table. Any
		/// failure is swallowed.
		/// </summary>
		private void SendScores()
		{
			try
			{
				var scoreList = BueffelnHelper.GetService<IScoreAccess>().GetAllScoresForWebSync().OrderBy(a => a.SaveTime);
				// SaveTime is a Unix timestamp. Each score becomes "id|UTC time|local time|value"
				// on its own line, and the lines are appended in SaveTime order.
				string scoreArrayString = scoreList.Aggregate(string.Empty, (current, score) => (current + string.Format("{0}|{1}|{2}|{3}\n",
					score.frage_id, IntExtensions.UnixTimeStampToDateTime(score.SaveTime).ToUniversalTime().ToBueffelnDateFormat(),
					IntExtensions.UnixTimeStampToDateTime(score.SaveTime).ToBueffelnDateFormat(), score.ScoreVal)));
				scoreArrayString = "FrageId|UTCTime|LocalTime|Value" + "\n" + scoreArrayString;
				var x = BueffelnHelper.GetService<IConfigurationHandler>().GetStoreName();

				Task.Run(async () =>
				{
					await BueffelnHelper.GetService<IWebServiceAccess>().ProtokollEmailAsync(x, "ObdaRex - XamApp - Scores", scoreArrayString, true);
				}).Wait();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// The exception is not caught here, so it propagates out of RunDevCommand to the caller.
		/// </summary>
		private void ThrowTestException()
		{
			throw new InvalidOperationException("dev_throwtestexception wurde aufgerufen!");
		}
		private void RecalcTageswerte()
		{
			BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
		}
		/// <summary>
		/// Builds a fake history over anzahlTage consecutive days. Each day answers a random share
		/// of the questions so that about 60 percent are answered in total. It then remembers 4
		/// answered questions and marks 6 random questions as updated online.
		/// </summary>
		private void LernstandErzeugen(int anzahlTage = 8)
		{
			double zielProzent = 60.0;
			double zielErfolgsWahrscheinlichkeit = 80.0;
			int anzahlMerken = 4;
			int anzahlFertigGelernt = 6;

			Random r = new Random();
			List<Frage_Key> frageList = BueffelnHelper.GetService<IFrageAccess>().GetFrageKeyList();
			IDebugHelperAccess debugHelper = BueffelnHelper.GetService<IDebugHelperAccess>();
			List<Score> scoreList = new List<Score>();
			//PROZENT
			double prozentProTag;
			// With the default of 8 days this gives 7.5 percent per day. With 400 questions that
			// is 30 new answers per day before the random adjustment.
			prozentProTag = zielProzent / anzahlTage;
			DateTime currentDay = new DateTime(2016, 02, 05);
			for (int d = 0; d < anzahlTage; d++)
			{
				currentDay = currentDay.AddDays(1);
				frageList = frageList.Scramble();
				double neueFragenProTag = (frageList.Count * prozentProTag) / 100.0;
				// r.Next(-10, 10) returns -10 to 9, so the daily count is scaled by 0.90 to 1.09.
				// For example, 30 becomes a value from 27 to 32.7.
				neueFragenProTag = neueFragenProTag * (1.0 + (r.Next(-10, 10) / 100.0));
				// n is compared with a fractional bound, so the count rounds up: 28.5 gives n =
				// 0..28, which is 29 answers. The questions used are the first ones of the freshly
				// shuffled list, so a question can be answered again on later days.
				for (int n = 0; n < neueFragenProTag; n++)
				{
					BueffelnHelper.GetService<IFrageAccess>().GetFrage(frageList[n].obj_id);
					// r.Next(0, 100) yields 0 to 99, and 81 of those 100 values are at most 80, so
					// about 81 percent of the answers score 1.0. Each answer is saved five seconds
					// after the start of its day.
					scoreList.Add(new Score()
					{
						frage_id = frageList[n].obj_id,
						ScoreVal = (r.Next(0, 100) <= zielErfolgsWahrscheinlichkeit) ? 1.0 : 0.0,
						SaveTime = currentDay.AddSeconds(5).ToUnixTimestamp(true),
						Lernalgorithmus = BueffelnHelper.GetDbSettings().Lernalgorithmus
					});
				}
			}
			// All generated scores are stored in one call. Each distinct question's score is then
			// recalculated once, and the daily values are recalculated last, after the
			// per-question scores exist.
			BueffelnHelper.GetService<IScoreAccess>().AddScores(scoreList);
			var alleFragenIds = scoreList.Select(a => a.frage_id).Distinct();
			foreach (var id in alleFragenIds)
			{
				BueffelnHelper.GetService<IFrageScoreAccess>().RecalculateFrageScore(id);
			}
			BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();

			//MERKEN
			var fragenListForMerken = scoreList.Select(a => a.frage_id).Distinct().ToList();
			fragenListForMerken = fragenListForMerken.Scramble();
			// Takes the first four distinct answered questions in shuffled order. This needs at
			// least four of them, or indexing fails.
			for (int m = 0; m < anzahlMerken; m++)
			{
				Frage f = BueffelnHelper.GetService<IFrageAccess>().GetFrage(fragenListForMerken[m]);
				BueffelnHelper.GetService<IGemerkteFrageAccess>().FrageMerken(f);
			}

			//Fertig gelernt
			DateTime onlineDate = new DateTime(2016, 04, 05);
			// The full question list is reshuffled independently of the scores. Six questions,
			// which must exist, get the same updated date that is then set as the topic's last
			// update.
			frageList = frageList.Scramble();
			for (int i = 0; i < anzahlFertigGelernt; i++)
			{
				debugHelper.SetFrageAktualisiertAm(frageList[i].obj_id, onlineDate);
			}
			BueffelnHelper.GetService<IThemaAccess>().SetLastUpdate(onlineDate);
		}
		/// <summary>
		/// Checks that email with attachments is possible, then, on a background task, navigates
		/// through the main views and queues a screenshot of each into one email, which is sent at
		/// the end.
		/// </summary>
		private void ScreenshotsErzeugen()
		{
			IMailHandler mailHandler = BueffelnHelper.GetService<IMailHandler>();
			Thema t = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
			EmailMessage mail = new EmailMessage(null, null, null);
			mail.Recipients = new List<string>() { "screenshots@app.example" };
			mail.Subject = "Screenshots";
			mail.Message = "yep";

			// If the device cannot send email or attachments, nothing is started.
			if (!mailHandler.CanSendEmail || !mailHandler.CanSendEmailAttachments)
			{
				return;
			}

			Task.Run(async () =>
			{
				// On Android, the run stops silently when external storage permission is not
				// granted.
				if (Device.RuntimePlatform == Device.Android)
				{
					if (!await BueffelnHelper.GetService<IPermissionHandler>().CheckExternalStoragePermissionAsync())
					{
						return;
					}
				}

				IGuiDebugHelper guiDebugHelper = BueffelnHelper.GetService<IGuiDebugHelper>();
				await Task.Delay(5000);
				// A non-empty container id adds the learning view. With more than one topic, the
				// topic selection view is captured first and the first topic is selected before
				// the learning view opens.
				if (!string.IsNullOrEmpty(BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId()))
				{

					if (BueffelnHelper.GetService<IThemaAccess>().GetThemenList().Count > 1)
					{
						guiDebugHelper.SetCalledFrom("ThemenAuswahlView", CalledFrom.ThemenAuswahlView);
						// UI calls are marshalled to the main thread. The delays between
						// navigation and capture give each view time to render before its
						// screenshot is queued.
						Device.BeginInvokeOnMainThread(() =>
						{
							guiDebugHelper.NavigateTo("ThemenAuswahlView");
						});
						await Task.Delay(2000);
						Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "ThemenAuswahlView"); });

						await Task.Delay(2000);
						Device.BeginInvokeOnMainThread(() =>
						{
							guiDebugHelper.SetThemaViewConnector_ThemaId(BueffelnHelper.GetService<IThemaAccess>().GetThemenList().First().obj_id);
						});

						Device.BeginInvokeOnMainThread(() =>
						{
							guiDebugHelper.SetCalledFrom("LernenView", CalledFrom.ThemaDetailView);
						});
					}
					else
					{
						guiDebugHelper.SetCalledFrom("LernenView", CalledFrom.ThemenAuswahlView);
					}

					Device.BeginInvokeOnMainThread(() =>
					{
						guiDebugHelper.NavigateTo("LernenView");
					});
					await Task.Delay(2000);
					Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "LernenView"); });

					await Task.Delay(2000);
					await Task.Delay(500);
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					guiDebugHelper.NavigateTo("StatistikView");
				});
				await Task.Delay(2000);
				Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "StatistikView"); });

				await Task.Delay(2000);
				Device.BeginInvokeOnMainThread(() =>
				{
					guiDebugHelper.FrageViewMitRichtigBeantwortetenUndFrageOeffnen();
				});
				await Task.Delay(4000);
				Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "FrageRichtig"); });

				await Task.Delay(2000);
				Device.BeginInvokeOnMainThread(() =>
				{
					guiDebugHelper.NavigateTo("LernenView");
				});
				await Task.Delay(1000);

				Device.BeginInvokeOnMainThread(() =>
				{
					guiDebugHelper.FrageViewMitFalschBeantwortetenUndFrageOeffnen();
				});
				await Task.Delay(4000);
				Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "FrageFalsch"); });

				await Task.Delay(2000);

				// The exam screenshots (a running exam and the exam mode overview) are taken only
				// when the current topic has an exam.
				if (BueffelnHelper.GetService<IPruefungsModusHandler>().ThemaHatPruefung())
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						guiDebugHelper.PruefungStarten();
					});
					await Task.Delay(4000);
					Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "Pruefung"); });

					await Task.Delay(2000);
					Device.BeginInvokeOnMainThread(() =>
					{
						guiDebugHelper.PruefungBeenden();
					});

					await Task.Delay(4000);
					Device.BeginInvokeOnMainThread(() =>
					{
						guiDebugHelper.NavigateTo("PruefungsModusView");
					});
					await Task.Delay(2000);
					Device.BeginInvokeOnMainThread(() => { addAttachmentScreenshot(mail, "PruefungsModus"); });

					await Task.Delay(2000);
				}

				// Sent from the background task after the last delay, with the attachments in the
				// order they were captured.
				mailHandler.SendEmail(mail);
			});
		}
		/// <summary>
		/// Captures the main page through the screenshot service and attaches it as JPEG, named,
		/// for example, "screenshot-StatistikView.jpg".
		/// </summary>
		private void addAttachmentScreenshot(EmailMessage mail, string screenshotName)
		{
			IGuiDebugHelper guiDebugHelper = BueffelnHelper.GetService<IGuiDebugHelper>();
			mail.Attachments.Add(new EmailAttachment()
			{
				FileContent = BueffelnHelper.GetService<IScreenshotHandler>().TakeScreenshot(guiDebugHelper.GetMainPage()),
				ContentType = "image/jpeg",
				FileName = string.Format("screenshot-{0}.jpg", screenshotName)
			});
		}
	}
}

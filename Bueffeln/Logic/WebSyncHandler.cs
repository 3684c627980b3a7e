/*
 * Synchronizes a theme's learning progress with the web service: scores, gemerkte Fragen, user
 * settings and theory views, then starts a purchase sync in the background. The last sync date is
 * kept in settings, per theme when a container id is configured and as one shared date otherwise.
 * DoWebSync chains the steps, running each only while the result so far is Successful or
 * NoNewItems. Scores are exchanged relative to the last sync date, and the same date filters
 * incoming theory entries. DoAutomWebSyncAsync wraps this with a 60-minute throttle and turns
 * outcomes into user-facing text.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
	public class WebSyncHandler : IWebSyncHandler
	{
		/// <summary>
		/// With a container id, LastSyncDateContainerApp is read as alternating id;timestamp
		/// entries, and the entry after the theme id is parsed in the invariant format. A missing
		/// id or an unparsable value gives the fallback date. So does an id standing last: the
		/// index past the end throws and is reported. Without a container id, the single
		/// LastSyncDate serves every theme.
		/// </summary>
		public DateTime GetLastSyncDate(string themaId)
		{
			try
			{
				Settings settings = BueffelnHelper.GetSettings();
				if (!string.IsNullOrEmpty(BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId()))
				{
					List<string> ids = settings.LastSyncDateContainerApp.Split(';').ToList();
					if (ids.Contains(themaId) &&
						  DateTime.TryParseExact(
							  ids[ids.IndexOf(themaId) + 1],
							  "yyyy-MM-dd HH:mm:ss",
							  CultureInfo.InvariantCulture,
							  DateTimeStyles.None,
								out DateTime lastSyncDate))
					{
						return lastSyncDate;
					}
				}
				else
				{
					return settings.LastSyncDate;
				}
			}
			catch (Exception e)
			{
				ExceptionHandler.ReportBackgroundException(e, "WebSyncHandler => GetLastSyncDate failed");
			}

			return new DateTime(2000, 1, 1);
		}

		/// <summary>
		/// Writes the layout GetLastSyncDate reads: it overwrites the entry after the theme id's
		/// first occurrence, or appends the id and timestamp as a new pair. An empty setting splits
		/// into one empty entry, so the first pair is stored after a leading ";", which the lookup
		/// still handles.
		/// </summary>
		public void SetLastSyncDate(DateTime lastSyncDate, string themaId)
		{
			Settings settings = BueffelnHelper.GetSettings();
			if (!string.IsNullOrEmpty(BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId()))
			{
				List<string> ids = settings.LastSyncDateContainerApp.Split(';').ToList();
				string lastSyncDateString = lastSyncDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				if (ids.Contains(themaId))
				{
					ids[ids.IndexOf(themaId) + 1] = lastSyncDateString;
				}
				else
				{
					ids.Add(themaId);
					ids.Add(lastSyncDateString);
				}

				settings.LastSyncDateContainerApp = string.Join(";", ids.ToArray());
			}
			else
			{
				settings.LastSyncDate = lastSyncDate;
			}
		}

		public virtual async Task<WebServiceSyncScoresResult> DoWebSync(string themaId, ProgressStatus progressStatus)
		{
			CurrentStateHandler.AddDebugInfo("WebSyncHandler=>DoWebSync()");
			progressStatus.IsWorking = true;

			//scores
			DateTime lastSyncDate = GetLastSyncDate(themaId);
			WebServiceSyncScoresResult syncResult = await SyncScores(themaId, lastSyncDate);
			// Any step result other than NoNewItems replaces the result so far, so an error from a
			// later step becomes the returned result.
			if (syncResult.Type == WebServiceSyncResultType.Successful || syncResult.Type == WebServiceSyncResultType.NoNewItems)
			{
				WebServiceSyncScoresResult syncGemerkteFragenresult = await SyncGemerkteFragen(themaId);
				if (syncGemerkteFragenresult.Type != WebServiceSyncResultType.NoNewItems)
				{
					syncResult = syncGemerkteFragenresult;
				}
			}

			if (syncResult.Type == WebServiceSyncResultType.Successful || syncResult.Type == WebServiceSyncResultType.NoNewItems)
			{
				// The base SyncUserSettings returns Successful, so unless it is overridden the
				// overall result becomes Successful whenever this step runs.
				WebServiceSyncScoresResult syncUserSettingsResult = await SyncUserSettings(themaId);
				if (syncUserSettingsResult.Type != WebServiceSyncResultType.NoNewItems)
				{
					syncResult = syncUserSettingsResult;
				}
			}

			//only sync benutzerTheorie if this thema has theorie items
			if (BueffelnHelper.GetService<ITheorieAccess>().GetAnzahlTheorieItems(themaId) > 0)
			{
				if (syncResult.Type == WebServiceSyncResultType.Successful || syncResult.Type == WebServiceSyncResultType.NoNewItems)
				{
					WebServiceSyncScoresResult syncBenutzerTheorieResult = await SyncBenutzerTheorie(themaId, lastSyncDate);
					if (syncBenutzerTheorieResult.Type != WebServiceSyncResultType.NoNewItems)
					{
						syncResult = syncBenutzerTheorieResult;
					}
				}
			}


			// SyncPurchases starts without being awaited, so its outcome does not affect the
			// returned result.
			progressStatus.IsWorking = false;
			SyncPurchases();

			return syncResult;
		}

		/// <summary>
		/// Returns null, not a result object, when the learning algorithm cannot be synced. A
		/// stored username and token that match the arguments skip the login call. The sync always
		/// runs for the active theme from settings.
		/// </summary>
		public async Task<WebServiceSyncScoresResult> DoWebSync(string username, string password, ProgressStatus progressStatus)
		{
			if (BueffelnHelper.GetDbSettings().Lernalgorithmus != Lernalgorithmus.BueffelnAlgorithmus)
			{
				return null;
			}

			// The signed-in view hands in the stored token in place of the password.
			var account = BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true);
			if (account.Username != username || account.Token != password)
			{
				// As in the login view: a reply starting "Error: " refuses the login.
				string token = await BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(username, password);
				// An empty reply is refused too, and the reply text becomes the ErrorMessage of
				// the FalseAccount result. An accepted token is stored before syncing.
				if (string.IsNullOrEmpty(token) || token.Trim().StartsWith("Error: "))
				{
					return new WebServiceSyncScoresResult() { Type = WebServiceSyncResultType.FalseAccount, ErrorMessage = token };
				}
				BueffelnHelper.GetService<IAccountHelper>().SetAccountData(username, token);
			}

			return await DoWebSync(BueffelnHelper.GetSettings().AktivesThemaId, progressStatus);
		}

		/// <summary>
		/// True only when a previous sync user is stored and differs from username; an empty stored
		/// value gives false.
		/// </summary>
		public bool AccountChanged(string username)
		{
			// WebSyncLastUserName is stored encrypted, like WebSyncUserName.
			string lastUserName = BueffelnHelper.GetService<ICryptoHandler>(true).Decrypt(BueffelnHelper.GetSettings().WebSyncLastUserName);
			return !string.IsNullOrEmpty(lastUserName) && lastUserName != username;
		}

		/// <summary>
		/// Returns an empty string when the sync succeeded, found nothing new or was skipped, and a
		/// message otherwise. Exceptions become a generic message instead of propagating.
		/// </summary>
		public async Task<string> DoAutomWebSyncAsync(string themaId, bool forceSync = false)
		{
			try
			{
				if (BueffelnHelper.GetDbSettings().Lernalgorithmus != Lernalgorithmus.BueffelnAlgorithmus)
				{
					return "Der ausgewählte Lernalgorythmus kann nicht syncronisiert werden!";
				}

				// Without forceSync, the auto-sync setting must not be "False" and at least 60
				// minutes must lie between server time and the last sync, so a last sync 45
				// minutes earlier is skipped. The server time is requested only when that setting
				// allows it, and this method does not sync a theme without questions.
				if (forceSync || (await BueffelnHelper.GetService<IWebServiceAccess>().IsAutoSync() != "False" && (await BueffelnHelper.GetService<IWebServiceAccess>().GetServerTimeAsync() - GetLastSyncDate(themaId)).TotalMinutes >= 60))
				{
					if (BueffelnHelper.GetService<IFrageAccess>().GetAnzahlAlleFragen(themaId) > 0)
					{
						CurrentStateHandler.AddDebugInfo("WebSyncHandler=>DoAutomWebSyncAsync()");
						WebServiceSyncScoresResult syncResult = await DoWebSync(themaId, new ProgressStatus());
						if (syncResult.Type != WebServiceSyncResultType.NoNewItems && syncResult.Type != WebServiceSyncResultType.Successful)
						{
							return syncResult.ErrorMessage;
						}
					}
				}

				return string.Empty;
			}
			catch (Exception)
			{
				return "Fehler beim Lernstand synchronisieren!";
			}
		}

		private void SyncPurchases()
		{
			Task.Run(async () => { await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync(); });
		}

		/// <summary>
		/// Sends the locally new scores and receives the server's. On Successful or NoNewItems, the
		/// last sync date becomes server time, local scores are flagged as synced and the sync user
		/// is recorded as the last one. Any other result leaves all three untouched, so the next
		/// sync resends the same scores from the same date.
		/// </summary>
		private async Task<WebServiceSyncScoresResult> SyncScores(string themaId, DateTime lastSyncDate)
		{
			Settings settings = BueffelnHelper.GetSettings();
			List<Score> dataToSend = new List<Score>();

			try
			{
				dataToSend = BueffelnHelper.GetService<IScoreAccess>().GetNewScoresForWebSync(themaId);
			}
			catch (Exception)
			{
				dataToSend = BueffelnHelper.GetService<IScoreAccess>().GetNewScoresForWebSync(themaId);
			}


			var result = await BueffelnHelper.GetService<IWebServiceAccess>().SyncScoresAsync(themaId, dataToSend, lastSyncDate);
			// Server time, not the device clock, becomes the next last sync date; it is fetched
			// whatever the result type.
			var serverTime = await BueffelnHelper.GetService<IWebServiceAccess>().GetServerTimeAsync();
			switch (result.Item1.Type)
			{
				case WebServiceSyncResultType.Successful:
					AddScoresToBueffelnApp(result.Item2);
					SetLastSyncDate(serverTime, themaId);
					BueffelnHelper.GetService<IScoreAccess>().SetSyncFlag();
					settings.WebSyncLastUserName = settings.WebSyncUserName;
					break;
				case WebServiceSyncResultType.NoNewItems:
					SetLastSyncDate(serverTime, themaId);
					BueffelnHelper.GetService<IScoreAccess>().SetSyncFlag();
					settings.WebSyncLastUserName = settings.WebSyncUserName;
					break;
			}

			return result.Item1;
		}

		/// <summary>
		/// Runs in one transaction: after inserting and removing duplicates, each affected
		/// question's score is recalculated once per distinct frage_id, then the daily values once.
		/// A null or empty list does nothing.
		/// </summary>
		private void AddScoresToBueffelnApp(List<Score> scores)
		{
			if (scores != null && scores.Count > 0)
			{
				BueffelnHelper.GetService<IDatabaseAccess>().RunInTransaction(() =>
				{
					BueffelnHelper.GetService<IScoreAccess>().AddScores(scores);
					BueffelnHelper.GetService<IScoreAccess>().DeleteDuplicates();
					foreach (string frageId in scores.Select(a => a.frage_id).Distinct())
					{
						BueffelnHelper.GetService<IFrageScoreAccess>().RecalculateFrageScore(frageId);
					}

					BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
				});
			}
		}



		/// <summary>
		/// A Successful server reply is downgraded to NoNewItems when nothing changed locally; only
		/// Type and ErrorMessage are passed on.
		/// </summary>
		private async Task<WebServiceSyncScoresResult> SyncGemerkteFragen(string themaId)
		{
			List<GemerkteFrage> dataToSend = BueffelnHelper.GetService<IGemerkteFrageAccess>().GetGemerkteFragenForSync(themaId);
			var result = await BueffelnHelper.GetService<IWebServiceAccess>().SyncGemerkteFragen(themaId, dataToSend);

			if (result.Item1.Type == WebServiceSyncResultType.Successful)
			{
				result.Item1.Type = AddGemerkteFragenToBueffelnApp(result.Item2, dataToSend, result.Item1.LastResetDate);
			}

			return new WebServiceSyncScoresResult() { Type = result.Item1.Type, ErrorMessage = result.Item1.ErrorMessage };
		}


		/// <summary>
		/// Overridable hook that does no work in this class.
		/// </summary>
		protected virtual async Task<WebServiceSyncScoresResult> SyncUserSettings(string themaId)
		{
			await Task.Yield();
			return new WebServiceSyncScoresResult() { Type = WebServiceSyncResultType.Successful };
		}

		/// <summary>
		/// Inside one transaction, first applies a server reset dated later than the local reset
		/// date. It then adds or updates each server item that has no local match by frage_id or
		/// has a later SaveTime; equal SaveTimes keep the local item. Returns Successful if either
		/// step changed something.
		/// </summary>
		private WebServiceSyncResultType AddGemerkteFragenToBueffelnApp(List<GemerkteFrage> newData, List<GemerkteFrage> appData, DateTime lastResetDate)
		{
			WebServiceSyncResultType result = WebServiceSyncResultType.NoNewItems;

			BueffelnHelper.GetService<IDatabaseAccess>().RunInTransaction(() =>
			{
				//Gemerkte Fragen zurücksetzen
				if (BueffelnHelper.GetSettings().LastGemerkteFragenResetDate < lastResetDate)
				{
					BueffelnHelper.GetService<IGemerkteFrageAccess>().ResetGemerkteFragenFromSync(lastResetDate);
					result = WebServiceSyncResultType.Successful;
				}

				//Neue Fragen hinzufügen oder aktualisieren
				if (newData != null && newData.Count > 0)
				{
					foreach (var newItem in newData)
					{
						GemerkteFrage appItem = appData.FirstOrDefault(a => a.frage_id == newItem.frage_id);

						if (appItem == null || appItem.SaveTime < newItem.SaveTime)
						{
							BueffelnHelper.GetService<IGemerkteFrageAccess>().AddOrUpdateGemerkteFrageFromSync(newItem);
							result = WebServiceSyncResultType.Successful;
						}
					}
				}
			});

			return result;
		}

		private async Task<WebServiceSyncScoresResult> SyncBenutzerTheorie(string themaId, DateTime lastSyncDate)
		{
			List<TheorieScore> appData = BueffelnHelper.GetService<ITheorieScoreAccess>().GetTheorieScores(themaId);
			// Only watched entries are sent, and the server's entries are later checked against
			// this same sent list.
			List<TheorieScore> dataToSend = appData.Where(a => a.Watched == true).ToList();
			var result = await BueffelnHelper.GetService<IWebServiceAccess>().SyncBenutzerTheorie(themaId, dataToSend);

			if (result.Item1.Type == WebServiceSyncResultType.Successful)
			{
				//add scores to app data
				result.Item1.Type = AddBenutzerTheorieToBueffelnApp(result.Item2, dataToSend, lastSyncDate.ToUnixTimestamp(true));
			}

			return new WebServiceSyncScoresResult() { Type = result.Item1.Type, ErrorMessage = result.Item1.ErrorMessage };
		}

		/// <summary>
		/// Inserts, in one transaction, server entries whose ViewDate is later than lastSyncDate
		/// and whose theorie_id is not in appData. With nothing to insert, the result stays
		/// NoNewItems and no transaction is opened.
		/// </summary>
		private WebServiceSyncResultType AddBenutzerTheorieToBueffelnApp(List<TheorieScore> newData, List<TheorieScore> appData, int lastSyncDate)
		{
			WebServiceSyncResultType result = WebServiceSyncResultType.NoNewItems;
			var data = newData
				.Where(a => a.ViewDate > lastSyncDate && !appData.Any(b => a.theorie_id == b.theorie_id))
				.ToList();

			if (data.Any())
			{
				BueffelnHelper.GetService<IDatabaseAccess>().RunInTransaction(() =>
				{
					foreach (var item in data)
					{
						BueffelnHelper.GetService<ITheorieScoreAccess>().InsertTheorieScore(item);
					}

					result = WebServiceSyncResultType.Successful;
				});
			}

			return result;
		}
	}
}

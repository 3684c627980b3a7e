/*
 * Builds and drives the profile screen. The constructor fills the model from local data: whether
 * the active topic's database is downloaded, whether sync is allowed, the user name and the last
 * sync time. It then starts a background task that adds the e-mail address and news from the web
 * service. Most commands only open another view through MenuHelper. Sync, logout and account
 * deletion run inside overlay loads. Logout and deletion both take the "Logout" lock, clear the
 * same set of local stores, set StartViewModel.LogoutStatus and then open StartView.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Model;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
	public class ProfilViewModel
	{
		public ProfilModel Model { get; private set; }

		public ProfilViewModel()
		{
			// Commands are created before Model exists; the handlers read Model only when they
			// run, so this order is harmless.
			InitCommands();
			Model = new ProfilModel();

			IThemaAccess themaAccess = BueffelnHelper.GetService<IThemaAccess>();
			string aktivesThemaId = themaAccess.GetThema().obj_id;

			//Lokale Daten laden
			Model.ThemaAktiv = BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(aktivesThemaId);
			// Sync is offered only when the topic database is present and the learning algorithm
			// is intervall.
			Model.LernstandSynchronisierenEnabled  = Model.ThemaAktiv && BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.intervall;
			Model.Benutzername = BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo().Username;

			//Daten von lokaler DB
			if (Model.ThemaAktiv)
			{
				// The raw date is formatted first and compared against the sentinel text.
				// Converting to local time before the check would shift the sentinel away from
				// "01.01.2000 00:00", so it would no longer match.
				Model.LastSync = BueffelnHelper.GetService<IWebSyncHandler>().GetLastSyncDate(aktivesThemaId).ToString("dd.MM.yyyy HH:mm");

				if (Model.LastSync != "01.01.2000 00:00")
				{
					// GetLastSyncDate is called a second time here, and only this display value is
					// converted to local time.
					Model.LastSync = BueffelnHelper.GetService<IWebSyncHandler>().GetLastSyncDate(aktivesThemaId).ToLocalTime().ToString("dd.MM.yyyy HH:mm");
				}
				else
				{
					// A sentinel date means no sync has happened yet, so the field is shown empty.
					Model.LastSync = "";
				}
			}

			//Daten von Webservice
			Task.Run(async () =>
			{
				//User email laden
				this.Model.EMail = await BueffelnHelper.GetService<IWebServiceAccess>().GetEMailCashed();

				//Proifil laden Laden
				if (Model.ThemaAktiv)
				{
					// The topic is read again inside the task. The model properties set in this
					// task are written from a thread-pool thread.
					Thema thema = themaAccess.GetThema();
					Store standort = BueffelnHelper.GetService<IConfigurationHandler>().GetStoreName();
					this.Model.News = await BueffelnHelper.GetService<IWebServiceAccess>().GetProfilAsync(standort, thema.obj_id);

					foreach (WebServiceNewsResult news in Model.News)
					{
						//wenn Webservice dem Wert Null im byte Array zurückgibt wird Bild von lokaler DB Geladen 
						if (news.Image.Length == 0)
							news.Image = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("HintergrundNews.jpg").ToByteArray();
					}
				}
				else
				{
					// When the topic is not downloaded, the news list is set to an empty list
					// rather than left null.
					this.Model.News = new System.Collections.Generic.List<WebServiceNewsResult>();
				}
			});
		}

		#region Commands
		public System.Windows.Input.ICommand PasswortAendernCommand { get; set; }
		public System.Windows.Input.ICommand EMailAendernCommand { get; set; }
		public System.Windows.Input.ICommand LernstandSynchronisierenCommand { get; set; }
		public System.Windows.Input.ICommand FragenkatalogAktualisierenCommand { get; set; }
		public System.Windows.Input.ICommand LogoutCommand { get; set; }
        public System.Windows.Input.ICommand LoeschenCommand { get; set; }

        /// <summary>
        /// Each command wraps one private handler; the command parameter is ignored by every
        /// handler.
        /// </summary>
        private void InitCommands()
		{
			PasswortAendernCommand = new Command(PasswortAendernEvent);
			EMailAendernCommand = new Command(EMailAendernEvent);
			LernstandSynchronisierenCommand = new Command(LernstandSynchronisierenEvent);
			FragenkatalogAktualisierenCommand = new Command(FragenkatalogAktualisierenEvent);
			LogoutCommand = new Command(LogoutEvent);
            LoeschenCommand = new Command(LoeschenEvent);
        }


		private void PasswortAendernEvent(object obj)
		{
			// The origin is recorded before the menu event is raised, so it is already set when
			// PasswortAendernView is opened.
			CalledFromConnector.SetCalledFrom("PasswortAendernView", CalledFrom.ProfilView);
			MenuHelper.ThrowMenuItemCalledEvent("PasswortAendernView");
		}

		private void EMailAendernEvent(object obj)
		{
			MenuHelper.ThrowMenuItemCalledEvent("EMailAendernView");
		}

		/// <summary>
		/// Runs the sync inside an overlay load. An empty or whitespace result means success, and
		/// only then is LastSync refreshed, in local time. Any other text is shown to the user as
		/// is. An exception shows a generic error box and is reported in the background.
		/// </summary>
		private void LernstandSynchronisierenEvent(object obj)
		{
			OverlayHelper.LoadAsync(async delegate
			{
				try
				{
					string themaId = BueffelnHelper.GetSettings().AktivesThemaId;

					string mandatoryWorkResult = await BueffelnHelper.GetService<IWebSyncHandler>().DoAutomWebSyncAsync(themaId, true);

					if (string.IsNullOrWhiteSpace(mandatoryWorkResult))
					{
						// Every message box in this handler hides the overlay when closed.
						OverlayHelper.ShowMessagebox(MessageBoxType.Info, "Lernstand Synchronisieren", "Der Lernstand wurde erfolgreich synchronisiert.", new Action(() => OverlayHelper.ThrowHideOverlayCalledEvent(null, null)));

						Model.LastSync = BueffelnHelper.GetService<IWebSyncHandler>().GetLastSyncDate(themaId).ToLocalTime().ToString("dd.MM.yyyy HH:mm");
					}
					else
					{
						OverlayHelper.ShowMessagebox(MessageBoxType.Info, "Lernstand Synchronisieren", mandatoryWorkResult, new Action(() => OverlayHelper.ThrowHideOverlayCalledEvent(null, null)));
					}
				}
				catch (Exception ex)
				{
					OverlayHelper.ShowMessagebox(MessageBoxType.Info, "Lernstand Synchronisieren", $"Fehler beim Lernstand synchronisieren!", new Action(() => OverlayHelper.ThrowHideOverlayCalledEvent(null, null)));
					ExceptionHandler.ReportBackgroundException(ex, "LernstandSynchronisierenEvent => DoAutomWebSync failed");
				}
			});
		}

		private void FragenkatalogAktualisierenEvent(object obj)
		{
			MenuHelper.ThrowMenuItemCalledEvent("FragenkatalogAktualisierenView");
		}
		/// <summary>
		/// resetAction runs only if the sync succeeds or the user confirms the Yes/Cancel box. The
		/// local stores are cleared first, then LogoutStatus is set before StartView is opened.
		/// </summary>
		private void LogoutEvent(object obj)
		{
			//Alten Lernstand löschen, so kann jederzeit ein neuer Accounts mit dem gleichen aktivesThemaId synchronisiert werden ohne vorher den Alten Account zu löschen.
			Action resetAction = new Action(() =>
			{
				BueffelnHelper.GetService<IScoreHandler>().ResetScores();
				BueffelnHelper.GetService<IGemerkteFrageAccess>().ResetGemerkteFragen();
				BueffelnHelper.GetService<ITheorieScoreAccess>().ResetScores();
				BueffelnHelper.GetService<ISettingsHandler>().ResetSettings();
				BueffelnHelper.GetService<IPruefungAuswertungAccess>().DeleteAll();
				BueffelnHelper.GetService<IDbSettingAccess>().DeleteDbSettings();
				BueffelnHelper.GetService<IThemaAccess>().ResetThema();

				FrageModel.CurrentFrageModel = null;

				//Abmelden in StartView
				StartViewModel.LogoutStatus = LogoutInfo.Logout;
				CalledFromConnector.SetCalledFrom("StartView", CalledFrom.MainMenu);
				MenuHelper.ThrowMenuItemCalledEvent("StartView");
			});
			//Logik im Logout-Lock, damit nicht zwei Threads gleichzeitig Abmelden ausführen
			BueffelnHelper.GetService<ILockHandler>().RunInLock("Logout", new Action(() =>
			{
				OverlayHelper.LoadAsync(async () =>
				{
					//Aktuelle Daten Synchronisieren
					string aktivesThemaId = BueffelnHelper.GetSettings().AktivesThemaId;
					// Unlike the sync command, this check uses IsNullOrEmpty, so a whitespace-only
					// result counts as a failure and leads to the confirmation box.
					string mandatoryWorkResult = await BueffelnHelper.GetService<IWebSyncHandler>().DoAutomWebSyncAsync(aktivesThemaId, true);

					if (string.IsNullOrEmpty(mandatoryWorkResult))
					{
						resetAction();
					}
					else
					{
						//Verbindung zum Webservice/Sync Fehlgeschlagen dann Abfragen ob trotzdem Abmelden und lokale Daten gelöscht werden sollen
						OverlayHelper.ShowMessagebox(MessageBoxType.Yes_Cancel, "Logout", "Die aktuellen Daten konnten nicht synchronisiert werden, trotzdem ausloggen?" +
							" Nicht synchronisierte Daten gehen dabei verloren.",
							yesAction: resetAction,
							cancelAction: new Action(() => OverlayHelper.ThrowHideOverlayCalledEvent(null, null)));
					}

					// The button lock is cleared on every path through this delegate, including
					// when the user cancels.
					Model.AbmeldenButtonLocked = false;
				}, false);
			}));
		}

        /// <summary>
        /// Shows the confirmation box first. Only Yes runs löschenAction, which takes the same
        /// "Logout" lock key as logout, so the two flows cannot run at the same time.
        /// </summary>
        private void LoeschenEvent(object obj)
        {
            //Alten Lernstand löschen, so kann jederzeit ein neuer Accounts mit dem gleichen aktivesThemaId synchronisiert werden ohne vorher den Alten Account zu löschen.
            Action löschenAction = new Action(() =>
            {
                //Account samt allen Daten Löschen und lokale DB Löschen
                BueffelnHelper.GetService<ILockHandler>().RunInLock("Logout", new Action(() =>
                {
                    OverlayHelper.LoadAsync(async () =>
                    {
                        //Check ob es ein Review Account ist, dann Löschen verweigern
                        if (BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo().Username == "AppReview")
                        {
                            // The account named "AppReview" is refused, and no server call is made
                            // for it.
                            OverlayHelper.ShowMessagebox(MessageBoxType.Info, "Fehler", "Dieser Account kann nicht gelöscht werden, da dies ein App Review Account ist und sie sonst wieder Daten von uns haben wollen. Probieren sie es bitte mit einem selbst erstellten Account!");
                            return;
                        }

                        // Local data is cleared only when LoeschenUser returns true. On false, the
                        // delegate ends without clearing anything or navigating.
                        if (await BueffelnHelper.GetService<IWebServiceAccess>().LoeschenUser())
                        {
                            BueffelnHelper.GetService<IScoreHandler>().ResetScores();
                            BueffelnHelper.GetService<IGemerkteFrageAccess>().ResetGemerkteFragen();
                            BueffelnHelper.GetService<ITheorieScoreAccess>().ResetScores();
                            BueffelnHelper.GetService<ISettingsHandler>().ResetSettings();
                            BueffelnHelper.GetService<IPruefungAuswertungAccess>().DeleteAll();
                            BueffelnHelper.GetService<IDbSettingAccess>().DeleteDbSettings();
                            BueffelnHelper.GetService<IThemaAccess>().ResetThema();

                            FrageModel.CurrentFrageModel = null;

                            //Abmelden in StartView
                            StartViewModel.LogoutStatus = LogoutInfo.Account_Gelöscht;
                            CalledFromConnector.SetCalledFrom("StartView", CalledFrom.MainMenu);
                            MenuHelper.ThrowMenuItemCalledEvent("StartView");
                        }
                    }, false);
                }));
            });

            OverlayHelper.ShowMessagebox(MessageBoxType.Yes_Cancel, "Löschen", "Durch Bestätigung dieser Nachricht wird Ihr Account samt allen zugehörigen Daten, einschließlich Ihres Lernstands und getätigten Käufen, unwiderruflich gelöscht." +
            "\r\nDieser Schritt ist endgültig und kann nicht rückgängig gemacht werden.\r\nBitte bestätigen Sie nur, wenn Sie sicher sind, dass Sie Ihren Account und alle damit verknüpften Informationen dauerhaft entfernen möchten.", yesAction: löschenAction);
        }
        #endregion Commands
	}
}

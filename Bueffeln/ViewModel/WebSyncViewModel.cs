/*
 * Drives the web sync screen. The constructor fills the model from the stored account and picks
 * the signed-in or login state from whether both username and token are present. DoWebSyncCommand
 * takes a named lock and checks the connection and any account change, then runs the sync inside a
 * loading overlay. Every exit path must release the lock, including the "No" button in dialogs and
 * the finally block of the async work, or later sync taps are ignored. A sync result updates the
 * model's state, the last-sync text and the current question model.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Model;
using Bueffeln.Connectoren;

namespace Bueffeln.ViewModel
{
	public class WebSyncViewModel
	{
		//----------------------------------------------------------------------------------------
		#region Members
		private string lockKey = "DoWebSyncEvent";
		#endregion

		//----------------------------------------------------------------------------------------
		#region Constructor
		/// <summary>
		/// Konstruktor des ViewModels
		/// </summary>
		public WebSyncViewModel()
		{
			InitCommands();

			Model = new WebSyncModel();

			Settings settings = BueffelnHelper.GetSettings();
			// The token is stored in Password, so HasAccount treats a stored token as being signed
			// in.
			Bueffeln.Dtos.Logic.AccountInfo account = BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true);

			Model.Username = account.Username;
			Model.Password = account.Token;

			if (HasAccount())
			{
				Model.ViewKey = "WebSyncView_SignedIn";
				Model.BueffelImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("WebSync.btn_bueffel_activated.png");
			}
			else
			{
				try
				{
					// In the login state, the username is prefilled with the decrypted last
					// username. If decryption fails, the exception is swallowed and the account's
					// username is kept.
					Model.Username = BueffelnHelper.GetService<ICryptoHandler>().Decrypt(settings.WebSyncLastUserName);
				}
				catch (Exception)
				{
				}

				Model.ViewKey = "WebSyncView_Login";
				Model.BueffelImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("WebSync.btn_bueffel_deactivated.png");
			}

			SetLastSync();
		}
		#endregion

		//----------------------------------------------------------------------------------------
		#region Methoden

		private bool HasAccount()
		{
			// Both fields must be non-empty. A username without a token counts as having no
			// account.
			return !string.IsNullOrEmpty(Model.Username) &&
						   !string.IsNullOrEmpty(Model.Password);
		}

		private void SetLastSync()
		{
			DateTime lastSync = BueffelnHelper.GetService<IWebSyncHandler>().GetLastSyncDate(BueffelnHelper.GetSettings().AktivesThemaId);

			// Dates up to the fixed cutoff count as "never synced" and show "nicht durchgeführt"
			// instead of a timestamp.
			Model.LetzterSync = lastSync > new DateTime(2000, 1, 1) ? lastSync.ToFormattedString("dd.MM.yyyy HH:mm:ss") : "nicht durchgeführt";
		}
		#endregion

		//----------------------------------------------------------------------------------------
		#region Properties

		public WebSyncModel Model { get; private set; }

		/// <summary>
		/// DoWebSyncCommand
		/// </summary>
		public ICommand DoWebSyncCommand { get; set; }
		/// <summary>
		/// ShowObdaRexCommand
		/// </summary>
		public ICommand ShowObdaRexCommand { get; set; }
		/// <summary>
		/// ShowGutscheinCommand
		/// </summary>
		public ICommand ShowGutscheinCommand { get; set; }
		/// <summary>
		/// ResetAccountCommand
		/// </summary>
		public ICommand ResetAccountCommand { get; set; }

		private void InitCommands()
		{
			DoWebSyncCommand = new Command(DoWebSyncEvent);
			ShowObdaRexCommand = new Command(ShowObdaRexEvent);
			ShowGutscheinCommand = new Command(ShowGutscheinEvent);
			ResetAccountCommand = new Command(ResetAccountEvent);

		}

		/// <summary>
		/// ResetAccountEvent
		/// </summary>
		/// <param name="obj">The object.</param>
		private void ResetAccountEvent(object obj)
		{
			// The reset runs only if the user answers Yes in the dialog. It then runs under its
			// own lock key, separate from the sync lock.
			var action = new Action(() =>
			{
				BueffelnHelper.GetService<ILockHandler>().RunInLock("ResetAccountEvent", () =>
				{
					Model.Username = "";
					Model.Password = "";

					Settings settings = BueffelnHelper.GetSettings();

					// Only the stored token and username are cleared. WebSyncLastUserName stays,
					// so the next constructor can prefill the login field.
					settings.WebSyncToken = "";
					settings.WebSyncUserName = "";

					Model.ViewKey = "WebSyncView_Login";
					Model.BueffelImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("WebSync.btn_bueffel_deactivated.png");
				});
			});
			
			OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("Hinweis"), BueffelnHelper.Translate("MsgWebSync_AnmeldedatenZuruecksetzen"), action);
		}

		/// <summary>
		/// ShowGutscheinEvent
		/// </summary>
		/// <param name="obj">The object.</param>
		private void ShowGutscheinEvent(object obj)
		{
			// The flag is set before navigating, so GutscheinView opens with a back button.
			GutscheinViewModelConnector.ActivateBackButton = true;
			Menu.MenuHelper.ThrowMenuItemCalledEvent("GutscheinView",
												  "",
												  false);
		}

		/// <summary>
		/// ShowSyncNotAktivMessage
		/// </summary>
		private void ShowSyncNotAktivMessage()
		{
			OverlayHelper.ShowMessagebox(MessageBoxType.Ok,
									  BueffelnHelper.Translate("Hinweis"),
									  BueffelnHelper.Translate("Settings_LernalgorithmusHinweis1"));
		}

		/// <summary>
		/// ShowObdaRexEvent
		/// </summary>
		/// <param name="obj">The object.</param>
		protected virtual void ShowObdaRexEvent(object obj)
		{
			Device.OpenUri(new Uri("https://www.lernapp.example/"));
		}

		/// <summary>
		/// DoWebSyncEvent
		/// </summary>
		/// <param name="obj">The object.</param>
		private void DoWebSyncEvent(object obj)
		{
			// If the lock is already held, because a sync or its dialog is still open, the tap is
			// ignored without any message.
			if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
			{
				if (BueffelnHelper.GetService<IWebServiceAccess>().ConnectionPossible())
				{
					try
					{

						// After an account change, the user must confirm first. Yes runs
						// DoWebSync, which releases the lock on every path, and No releases it
						// directly.
						if (BueffelnHelper.GetService<IWebSyncHandler>().AccountChanged(Model.Username))
						{
							// iOS gets a different wording of the same question.
							if (Device.RuntimePlatform != "iOS")
							{
								OverlayHelper.ShowMessagebox(MessageBoxType.YesNo,
															BueffelnHelper.Translate("Hinweis"),
															BueffelnHelper.Translate("MsgWebSync_AccountChanged"),
															() => DoWebSync(),
															() => BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey));
							}
							else
							{
								OverlayHelper.ShowMessagebox(MessageBoxType.YesNo,
															BueffelnHelper.Translate("Hinweis"),
															BueffelnHelper.Translate("MsgWebSync_AccountChanged_iOS"),
															() => DoWebSync(),
															() => BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey));
							}
						}
						else
						{
							DoWebSync();
						}
					}
					catch (Exception)
					{
						// If the account-change check throws, the sync still runs without asking
						// the user.
						DoWebSync();
					}
				}
				else
				{
					// Internet present but no connection possible is reported as mobile data
					// transfer being inactive. Otherwise the message says there is no internet.
					if (BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable())
					{
						OverlayHelper.ShowMessagebox(MessageBoxType.Ok,
													 BueffelnHelper.Translate("Warnung"),
													 BueffelnHelper.Translate("Msg_DatatransferMobileInaktiv"));
					}
					else
					{
						OverlayHelper.ShowMessagebox(MessageBoxType.Ok,
													 BueffelnHelper.Translate("Warnung"),
													 BueffelnHelper.Translate("Msg_KeinInternet"));
					}

					// No sync started on this path, so the lock is released here.
					BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
				}
			}
		}

		private void DoWebSync()
		{
			try
			{
				// The call is logged with a timestamp. If formatting fails, the plain entry is
				// logged instead.
				CurrentStateHandler.AddDebugInfo("DoWebSync() " + DateTime.Now.ToFormattedString("HH:mm:ss.fff"));
			}
			catch (Exception)
			{
				CurrentStateHandler.AddDebugInfo("DoWebSync()");
			}

			// Missing credentials end the sync before any network call. The lock is released here
			// because the async work, and its finally block, never starts.
			if(string.IsNullOrEmpty(Model.Username) ||
				string.IsNullOrEmpty(Model.Password))
			{
				OverlayHelper.ShowMessagebox(MessageBoxType.Ok, 
											BueffelnHelper.Translate("Hinweis"), 
											BueffelnHelper.Translate("MsgWebSync_LogindatenEingeben"));
				BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
				return;
			}

			OverlayHelper.LoadAsync(async () => 
			{
				try
				{
					// The server time is fetched first. A failure here lands in the outer catch
					// and shows a connection error instead of the sync error.
					await BueffelnHelper.GetService<IWebServiceAccess>().GetServerTimeAsync();

					try
					{
						WebServiceSyncScoresResult result = await BueffelnHelper.GetService<IWebSyncHandler>().DoWebSync(Model.Username, Model.Password, new ProgressStatus());

						// A null result is returned without any message unless the learning
						// algorithm is not Bueffeln, in which case the user is told sync is not
						// active.
						if (result == null)
						{
							if (BueffelnHelper.GetDbSettings().Lernalgorithmus != Lernalgorithmus.Bueffeln)
								ShowSyncNotAktivMessage();
							return; 
						}


						Settings settings = BueffelnHelper.GetSettings();
						string msg = "";

						// A result type that is not listed leaves msg empty and does not change
						// the model state.
						switch (result.Type)
						{
							case WebServiceSyncResultType.NewUserAcceptTermsAndSelectedFree:
							case WebServiceSyncResultType.ExistingUser:
								msg = BueffelnHelper.Translate("MsgWebSync_SyncErfolgreich");
								Model.ViewKey = "WebSyncView_SignedIn";
								Model.BueffelImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("WebSync.btn_bueffel_activated.png");
								break;
							case WebServiceSyncResultType.Error_WrongPassword:
								msg = BueffelnHelper.Translate("MsgWebSync_LogindatenFalsch");
								// A wrong password clears both the stored token and the model's
								// password. The screen then returns to the login state.
								settings.WebSyncToken = "";
								Model.Password = "";
								Model.ViewKey = "WebSyncView_Login";
								Model.BueffelImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("WebSync.btn_bueffel_deactivated.png");
								break;
							case WebServiceSyncResultType.Error:
								// A server error keeps the current state and appends the server's
								// own error text after a line break.
								msg = BueffelnHelper.Translate("MsgWebSync_SyncFehlerWebserver") + "\n" + result.ErrorMessage;
								break;
						}

						OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("Hinweis"), msg);
						SetLastSync();
						// Clearing the current question model makes GuiMenuHelper's
						// IsFrageViewAktiv false, so the header's first slot goes back to
						// "Lernen".
						FrageModel.CurrentFrageModel = null;
					}
					catch (Exception ex)
					{
						// Exceptions thrown by the sync itself are handed to ExceptionHandler with
						// a sync error text. They are not shown as connection errors.
						ExceptionHandler.HandleException(ex, BueffelnHelper.Translate("MsgWebSync_SyncFehler"));
					}
				}
				catch
				{
					OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("Hinweis"), BueffelnHelper.Translate("MsgWebSync_Verbindungsfehler"));
				}
				finally
				{
					BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
				}
			});
		} 
		#endregion
	}
}

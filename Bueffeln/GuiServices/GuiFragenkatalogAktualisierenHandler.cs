/*
 * Runs a background check, at most every two hours, that loads Werbelinks, shows unseen news and
 * then offers a question catalogue update if one exists. CheckFragenkatalogUpdate first requires a
 * loaded root page, an active theme and a reachable web service; the work itself runs on a
 * thread-pool task. When news is shown, the update check is passed to the news box as its callback
 * instead of running at once. A lock keyed "CheckUpdate" keeps two update checks from overlapping.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Menu;

namespace Bueffeln.GuiServices
{
    public class GuiFragenkatalogAktualisierenHandler : IGuiFragenkatalogAktualisierenHandler
    {
        public void CheckFragenkatalogUpdate()
        {
            if (!RootPage.PageLoaded)
            {
                return;
            }
            var settings = BueffelnHelper.GetSettings();
            // Example: last check 08:00 and now 09:30 gives 08:00 < 07:30, which is false, so
            // nothing runs; at 10:01 the check starts. The timestamp is set right after the task
            // starts, so calls made meanwhile do not start another.
            if (settings.LastUpdateCheck < DateTime.Now.AddHours(-2) && !string.IsNullOrEmpty(settings.AktivesThemaId) && BueffelnHelper.GetService<IWebServiceAccess>().ConnectionPossible())
            {
                CheckFragenkatalogUpdate_DoCheck();
                settings.LastUpdateCheck = DateTime.Now;
            }
        }

        private void CheckFragenkatalogUpdate_DoCheck()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Failures loading Werbelinks are swallowed so news and the update check still
                    // run.
                    try
                    {
                        await BueffelnHelper.GetService<IWerbelinkHandler>().LoadWerbelinksAsync();
                    }
                    catch
                    {
                    }
                    WebServiceNewsResult news = await BueffelnHelper.GetService<INewsHandler>().GetNewsAsync();
                    Settings settings = BueffelnHelper.GetSettings();
                    // News is shown only when its number differs from the stored one. The number
                    // is saved before showing, so each news item appears once.
                    if (news != null && settings.LetzteNewsNr != news.Nr)
                    {
                        settings.LetzteNewsNr = news.Nr;
                        // A news text containing this exact phrase is not shown; the update check
                        // runs directly instead.
                        if (news.Text.Contains("Wir haben eine neue App für euch - BüffelnOne :)"))
                        {
                            await CheckUpdate();
                        }
                        else
                        {
                            OverlayHelper.ShowNewsBox(news.Datum.ToFormattedString("dd.MM.yyyy"), news.Text, news.Link, async () => await CheckUpdate(), false, true);
                        }
                    }
                    else
                    {
                        await CheckUpdate();
                    }
                }
                catch
                {
                    // Any failure while fetching or handling news still leads to the update check.
                    await CheckUpdate();
                }
                BueffelnHelper.GetSettings().LastUpdateCheck = DateTime.Now;
            });
        }

        private async Task CheckUpdate()
        {
            if (!BueffelnHelper.GetSettings().AutomatischesFragenUpdate)
            {
                return;
            }

            var lockKey = "CheckUpdate";
            // If the lock is already held the check is skipped; the finally block releases it even
            // when the check throws.
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {
                try
                {
                    // result.Result rethrows if HasUpdateAsync failed. The awaited continuation
                    // then faults, and the empty catch swallows the error.
                    await BueffelnHelper.GetService< IFragenkatalogAktualisierenHandler>().HasUpdateAsync().ContinueWith(result =>
                    {
                        if (result.Result)
                        {
                            var action = this.GetAktualisierenAktion();
                            OverlayHelper.ShowMessagebox(MessageBoxType.ConfirmationNoCancel, BueffelnHelper.Translate("GuiFragenkatalogAktualisierenHandler"), BueffelnHelper.Translate("MsgFragenkatalogAktualisieren_UpdateVorhanden"), action);
                        }
                    });
                }
                catch
                {
                }
                finally
                {
                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                }
            }
        }

        /// <summary>
        /// Overridable action for confirming the update message; by default it navigates to
        /// FragenkatalogAktualisierenView.
        /// </summary>
        protected virtual Action GetAktualisierenAktion()
        {
            return () => MenuHelper.ThrowMenuItemCalledEvent("FragenkatalogAktualisierenView");
        }


    }
}

/*
 * Runs startup maintenance: table creation, then data migrations chained by
 * settings.DataUpdateVersion. Each step checks the current version and raises it by one, so a
 * single call takes version 0 through all five steps up to 5. A version of 3 runs only the last
 * two steps. Exceptions are reported, not rethrown.
 */
using Bueffeln.DbAccess;
using Bueffeln.Interfaces;
using System;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
    public class UpdateHandler : IUpdateHandler
    {
        public void RunDbUpdates()
        {
            try
            {
                // Any failure in table creation is reported and swallowed, so callers continue
                // either way.
                BueffelnHelper.GetService<IGeneralAccess>().RunCreateTables();
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "Fehler bei RunDbUpdates");
            }
        }

        public void RunDataUpdates()
        {
            try
            {
                var settings = BueffelnHelper.GetSettings();

                // Fragezeit alt auf neu updaten
                if (settings.DataUpdateVersion == 0)
                {
                    BueffelnHelper.GetService<IGemerkteFrageAccess>().FillFromFrageScore();
                    settings.DataUpdateVersion = 1;
                }

                // Neue Spalten in gemerkteFrage backfüllen
                if (settings.DataUpdateVersion == 1)
                {
                    BueffelnHelper.GetService<IGemerkteFrageAccess>().UpdateToSyncLogic();
                    settings.DataUpdateVersion = 2;
                }

                // This step does no work and only advances the version.
                if (settings.DataUpdateVersion == 2)
                {
                    settings.DataUpdateVersion = 3;
                }

                if (settings.DataUpdateVersion == 3)
                {
                    if (!string.IsNullOrWhiteSpace(BueffelnHelper.GetSettings().WebSyncToken))
                    {
                        // The purchase sync starts in the background and is not awaited, so the
                        // version becomes 4 whatever the sync's outcome. With a blank WebSyncToken
                        // no sync starts.
                        Task.Run(async () =>
                            {
                                await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();
                            }
                        );
                    }
                    settings.DataUpdateVersion = 4;
                }
                
                if (settings.DataUpdateVersion == 4)
                {
                    BueffelnHelper.GetService<IScoreAccess>().SetLernalgorithmusAfterUpdate();
                    settings.DataUpdateVersion = 5;
                }

            }
            catch (Exception e)
            {
                // After an exception the version keeps its last completed value. Later steps are
                // skipped until another call reaches them.
                ExceptionHandler.ReportBackgroundException(e, "Fehler bei RunDataUpdates");
            }
        }


    }

}

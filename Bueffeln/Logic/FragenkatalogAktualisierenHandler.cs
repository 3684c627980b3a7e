/*
 * Keeps the local question catalogue of a topic in step with the web service, either by a full
 * download or by applying the change log. The full path downloads the gzip file, unpacks it,
 * deletes the archive, clears an already downloaded catalogue, imports the lines in one
 * transaction, deletes the unpacked file and may start a web sync. The incremental path compares
 * the service's last update with the topic's stored LastUpdate, reduces the change log to one
 * entry per object, fetches objects per type and applies them in one transaction before storing
 * the new timestamp. GetUpdateAccess maps each type name to its access service, and unmapped types
 * are skipped.
 */
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Dtos.Webservice;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Downloads a topic's question catalogue (gzip file, one UT_GetObjects row per line) and
    /// brings the active topic up to date through the service's change log.
    /// </summary>
    public class FragenkatalogAktualisierenHandler : IFragenkatalogAktualisierenHandler
    {
        /// <summary>
        /// No progress callback is passed, so this path reports nothing.
        /// </summary>
        public async Task FragenkatalogAktualisierenAsync()
        {
            if (await HasUpdateAsync())
            {
                await UpdateAsync();
            }
        }

        /// <summary>
        /// True when the service's last update of the active topic is newer than the topic's
        /// stored LastUpdate.
        /// </summary>
        public async Task<bool> HasUpdateAsync()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var serverLastUpdate = await BueffelnHelper.GetService<IWebServiceAccess>().GetLastUpdateAsync(thema.obj_id);
            // Equal timestamps give false, so the update runs only when the service is strictly
            // newer.
            return serverLastUpdate > thema.LastUpdate.ToDateTimeBueffelnFormat();
        }

        public async Task<WebServiceChangeLogResult> GetChangeLogAsync()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            // The log starts at the stored LastUpdate, which UpdateAsync only moves forward after
            // a successful transaction.
            return await BueffelnHelper.GetService<IWebServiceAccess>().GetChangeLogAsync(thema.obj_id, thema.LastUpdate.ToDateTimeBueffelnFormat());
        }

        /// <summary>
        /// Fetches the objects of the change log per type, applies new, edited and deleted objects
        /// in one transaction and then stores the service's last update on the topic.
        /// </summary>
        public async Task UpdateAsync(Action<double, string> progressAction = null)
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var webService = BueffelnHelper.GetService<IWebServiceAccess>();
            // Read before the change log but stored only at the end, so a failure anywhere in
            // between leaves the old LastUpdate and the next run asks for the same changes again.
            var lastUpdate = await webService.GetLastUpdateAsync(thema.obj_id);
            var changeLog = await GetChangeLogAsync();
            if (!string.IsNullOrEmpty(changeLog.ErrorMessage))
            {
                // This happens before any object is fetched or written.
                throw new WebServiceException(changeLog.ErrorMessage);
            }

            // Only the latest entry per object counts.
            var changes = changeLog.Changelogs.GroupBy(c => c.ObjType + "|" + c.ObjId).Select(g => g.OrderBy(c => c.Zeitstempel).Last()).ToList();
            // For example, an object with Edit at 10:00 and Delete at 11:00 reduces to its Delete
            // entry, so it lands only in deletes and is neither fetched nor updated.
            var editedIds = changes.Where(c => c.Change == WebServiceChangeType.Edit).Select(c => c.ObjId).ToList();
            // Grouping by type lets each type be fetched with a single request.
            var typeGroups = changes.Where(c => c.Change != WebServiceChangeType.Delete).GroupBy(c => c.ObjType).ToList();
            var deletes = changes.Where(c => c.Change == WebServiceChangeType.Delete).ToList();

            // One step per type request plus one for the transaction; three type groups report
            // about 33, 67 and 100 (from 100 / 3 steps) after their fetches, and 100 again after
            // the transaction.
            double steps = typeGroups.Count + 1;
            int done = 0;
            var objects = new List<object>();
            foreach (var typeGroup in typeGroups)
            {
                objects.AddRange(await webService.GetObjects(thema.obj_id, typeGroup.Select(c => c.ObjId).ToList(), typeGroup.Key));
                progressAction?.Invoke(++done * 100 / steps, "Fragenkatalog wird aktualisiert");
            }

            // It runs outside the transaction lambda, before any object is written.
            BueffelnHelper.GetService<IFrageAccess>().PrepareFragenkatalogAktualisieren(DateTime.Now);
            await BueffelnHelper.GetService<IDatabaseAccess>().RunInTransactionAsync(() =>
            {
                foreach (var obj in objects)
                {
                    // New objects, and those that come along with an edited one (a video's file
                    // and preview image), are inserted or replaced.
                    if (editedIds.Contains(obj.GetType().GetProperty("obj_id")?.GetValue(obj) as string))
                    {
                        // obj_id is read by reflection, so an object without a string obj_id
                        // property never counts as edited and is inserted instead.
                        GetUpdateAccess(obj.GetType().Name)?.UpdateFromWebService(obj);
                    }
                    else
                    {
                        GetUpdateAccess(obj.GetType().Name)?.InsertFromWebService(obj);
                    }
                }
                // Deletes run after all inserts and updates, inside the same transaction, and use
                // the type name from the change log, not a fetched object.
                foreach (var delete in deletes)
                {
                    GetUpdateAccess(delete.ObjType)?.DeleteFromWebService(delete.ObjId);
                }
            });
            progressAction?.Invoke(100, "Fragenkatalog wird aktualisiert");

            // Stored last, so the topic is only marked current once the transaction has completed.
            BueffelnHelper.GetService<IThemaAccess>().SetLastUpdate(lastUpdate);
        }

        public Task DownloadDatabaseAsync(string themaId, string url, long fileSize, DateTime creationFileDate, Action<double, string> progressAction = null)
        {
            // This overload always runs the web sync after the import.
            return DownloadDatabaseAsync(themaId, url, fileSize, creationFileDate, true, progressAction);
        }

        /// <summary>
        /// Downloads and unpacks the file, replaces the topic's catalogue with its rows (the user's
        /// scores stay) and deletes both files.
        /// </summary>
        public async Task DownloadDatabaseAsync(string themaId, string url, long fileSize, DateTime creationFileDate, bool doWebSync, Action<double, string> progressAction = null)
        {
            var zipFile = await BueffelnHelper.GetService<IWebServiceConnector>().DownloadFileAsync(url, fileSize, creationFileDate, progressAction, themaId);
            var unzippedFile = BueffelnHelper.GetService<IGZipFileHandler>().Unzip(zipFile);
            // Delete works on a name inside the Database-mode folder, so only the file name of the
            // returned path is passed.
            BueffelnHelper.GetService<IFileHandler>().Delete(Path.GetFileName(zipFile), DirectoryMode.Database);

            // The existing catalogue is cleared only for a topic already marked as downloaded; a
            // first download goes straight to the import.
            if (BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(themaId))
            {
                BueffelnHelper.GetService<IThemaAccess>().DeleteFragenkatalog(themaId, false);
            }
            // With addToDatabase true the import writes the rows and its returned list stays
            // empty.
            await DownloadDatabase_ImportDataAsync(themaId, unzippedFile, true, progressAction);
            // The unpacked file is removed only after the import has finished.
            BueffelnHelper.GetService<IFileHandler>().Delete(Path.GetFileName(unzippedFile), DirectoryMode.Database);

            if (doWebSync)
            {
                await BueffelnHelper.GetService<IWebSyncHandler>().DoAutomWebSyncAsync(themaId, true);
            }
        }

        /// <summary>
        /// Reads the unpacked file (UTF-8, one row per line, fields split by '|') and inserts the
        /// objects in one transaction; with addToDatabase false nothing is written and the objects
        /// are returned.
        /// </summary>
        public async Task<List<object>> DownloadDatabase_ImportDataAsync(string themaId, string unzippedFile, bool addToDatabase = false, Action<double, string> progressAction = null)
        {
            var result = new List<object>();
            // The whole file is read at once and empty lines are dropped, so they neither create
            // objects nor count towards progress.
            var lines = File.ReadAllLines(unzippedFile, Encoding.UTF8).Where(l => l.Length > 0).ToList();
            var webService = BueffelnHelper.GetService<IWebServiceAccess>();

            if (!addToDatabase)
            {
                // This branch writes nothing and reports no progress.
                lines.ForEach(line => result.AddRange(webService.ConvertToObject(line.Split('|'), themaId)));
                return result;
            }

            await BueffelnHelper.GetService<IDatabaseAccess>().RunInTransactionAsync(() =>
            {
                int lastPercent = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    foreach (var obj in webService.ConvertToObject(lines[i].Split('|'), themaId))
                    {
                        GetUpdateAccess(obj.GetType().Name)?.InsertFromWebService(obj);
                    }
                    // Integer percent: with 250 lines the first line gives 0 and the third gives
                    // 1, and a report is sent only when the value changes, so at most 101 calls;
                    // an empty file skips the loop and never divides.
                    int percent = (i + 1) * 100 / lines.Count;
                    if (percent != lastPercent)
                    {
                        progressAction?.Invoke(percent, "Fragenkatalog wird eingespielt");
                        lastPercent = percent;
                    }
                }
            });
            // Called after the transaction, also when the file held no rows.
            BueffelnHelper.GetService<IThemaAccess>().ResetThema();
            return result;
        }

        /// <summary>
        /// Ids of the container's topics on the service that are not stored yet.
        /// </summary>
        public async Task<List<string>> CheckForNewThemaIdsAsync()
        {
            var containerId = BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId();
            var themen = (await BueffelnHelper.GetService<IWebServiceAccess>().GetContainerThemenUTCAsync(containerId)).Themen;
            var stored = BueffelnHelper.GetService<IThemaAccess>().GetThemenList().Select(t => t.obj_id).ToList();
            // Topics already stored are left out, whatever their content on the service.
            return themen.Select(t => t.ThemaId).Where(id => !stored.Contains(id)).ToList();
        }

        /// <summary>
        /// Stores the new topics (without their catalogue) and the areas with their icons.
        /// </summary>
        public async Task UpdateThemenlisteAsync()
        {
            // The areas are always fetched; topics are added only when new ids exist.
            var objects = await BueffelnHelper.GetService<IWebServiceAccess>().GetGebiete();
            var newThemaIds = await CheckForNewThemaIdsAsync();
            if (newThemaIds.Count > 0)
            {
                objects.AddRange(await BueffelnHelper.GetService<IWebServiceAccess>().GetObjects("", newThemaIds, "Thema"));
            }
            // Topics are stored without their catalogue, which comes later through
            // DownloadDatabaseAsync.
            await BueffelnHelper.GetService<IDatabaseAccess>().RunInTransactionAsync(() => objects.ForEach(obj => GetUpdateAccess(obj.GetType().Name)?.InsertFromWebService(obj)));
        }

        /// <summary>
        /// The name is either an object's class name or an ObjType from the change log, so both
        /// must use the same spelling.
        /// </summary>
        private IFragenkatalogUpdateAccessBase GetUpdateAccess(string objType)
        {
            switch (objType)
            {
                case "Thema": return BueffelnHelper.GetService<IThemaAccess>();
                case "Kapitel": return BueffelnHelper.GetService<IKapitelAccess>();
                case "Unterkapitel": return BueffelnHelper.GetService<IUnterkapitelAccess>();
                case "Frage": return BueffelnHelper.GetService<IFrageAccess>();
                case "Antwort": return BueffelnHelper.GetService<IAntwortAccess>();
                case "AntwortAuswahl": return BueffelnHelper.GetService<IAntwortAuswahlAccess>();
                case "Datei": return BueffelnHelper.GetService<IDateiAccess>();
                case "Video": return BueffelnHelper.GetService<IVideoAccess>();
                case "Legal": return BueffelnHelper.GetService<ILegalAccess>();
                case "Gebiet": return BueffelnHelper.GetService<IGebieteAccess>();
                case "Mandant": return BueffelnHelper.GetService<IMandantAccess>();
                case "Theorie": return BueffelnHelper.GetService<ITheorieAccess>();
                case "TheorieKapitel": return BueffelnHelper.GetService<ITheorieKapitelAccess>();
                case "TheorieUnterkapitel": return BueffelnHelper.GetService<ITheorieUnterkapitelAccess>();
                // AppIcon, AppBanner1 and AppBanner2 are Bild rows too.
                case "Bild":
                case "AppIcon":
                case "AppBanner1":
                case "AppBanner2": return BueffelnHelper.GetService<IBildAccess>();
                // Unknown names give null, and each caller's ?. then skips that object without an
                // error.
                default: return null;
            }
        }
    }
}

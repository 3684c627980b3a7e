/*
 * Supports adding topics. It decides whether a Thema counts as purchased, reads its price,
 * downloads or refreshes topic databases and loads Gebiet entries with their icons. Each topic
 * download fetches file info for the topic id, then passes path, size and date to
 * DownloadDatabaseAsync. Purchase checks try the locally known full-version state first and
 * consult the store only when connected.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class ThemenHinzufuegenViewHelper : IThemenHinzufuegenViewHelper
    {
        public async Task<bool> GetIsPurchased(bool isFree, string id, string InAppId)
        {
            //ist Thema schon bezahlt (ausgelesen aus der Thema DB?)
            Thema temp = new Thema();
            // Only InAppId and obj_id are set on this temporary Thema before it goes to
            // ThemeIsPurchasedAsync.
            temp.InAppId = InAppId;
            temp.obj_id = id;

            // a theme counts as purchased only if it is not free
            // AND it has already been purchased by the user
            return !isFree && await ThemeIsPurchasedAsync(temp);
        }

        public async Task<string> GetPreis(string InAppId, bool isFree)
        {
            var iapHandler = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
            var id = iapHandler.CreateIAPKey(InAppId);

            // Free topics return the text "0" without asking the store for a price; the IAP key is
            // built in either case.
            return isFree ? "0" : await iapHandler.LoadPriceAsync(id);
        }
        

#pragma warning disable CC0091
        /// <summary>
        /// Downloads every subscribed topic one after another, whether or not a current local copy
        /// exists.
        /// </summary>
        public virtual async Task DownloadSubscribedThemen()
#pragma warning restore CC0091
        {
            var container_id = BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId();
            var subscribedThemen = (await BueffelnHelper.GetService<IWebServiceAccess>().GetContainerThemenFromUsr(container_id)).ThemenIds;

            foreach (var themaId in subscribedThemen)
            {
                var info = await BueffelnHelper.GetService<IWebServiceAccess>().GetDbFileInfoAsync(themaId);
                // download the file
                await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().DownloadDatabaseAsync(themaId, info.FilePath, info.FileSize, info.CreationFileDate);
            }
        }
        /// <summary>
        /// Updates all themes if newer version
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RefreshThemen()
        {
            var updated = false;
            //which themen have changed?
            var container_id = BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId();
            //account subscribed themen
            var abonnierteThemen = (await BueffelnHelper.GetService<IWebServiceAccess>().GetContainerThemenFromUsr(container_id)).ThemenIds;

            var themen = BueffelnHelper.GetService<IThemaAccess>().GetThemenList();
            foreach (var thema in themen)
            {
                var themaId = thema.obj_id;
                var time = await BueffelnHelper.GetService<IWebServiceAccess>().GetLastUpdateAsync(themaId);
                // The local LastUpdate is stored as a string and parsed here. DateTime.Parse
                // throws on text it cannot read, and that ends the whole refresh.
                var db_time = DateTime.Parse(thema.LastUpdate);
                
                // Only a strictly newer server time triggers a download: a local 10:00 against a
                // server 10:00 keeps the local copy.
                if (db_time < time)
                {
                    var info = await BueffelnHelper.GetService<IWebServiceAccess>().GetDbFileInfoAsync(themaId);
                    await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().DownloadDatabaseAsync(themaId, info.FilePath, info.FileSize, info.CreationFileDate);
                    updated = true;
                }
            }

            foreach (var themaId in abonnierteThemen)
            {
                // Adds subscribed topics that have no local copy; topics already present in themen
                // are left to the first pass.
                if (themen.FindAll(t => t.obj_id == themaId).Count == 0)
                {
                    var info = await BueffelnHelper.GetService<IWebServiceAccess>().GetDbFileInfoAsync(themaId);
                    await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().DownloadDatabaseAsync(themaId, info.FilePath, info.FileSize, info.CreationFileDate);
                    updated = true;
                }
            }

            return updated;
        }

        public async Task<Thema> GetThemaInfoFromWebservice(string themaId)
        {
            var fileInfo = await BueffelnHelper.GetService<IWebServiceAccess>().GetDbFileInfoAsync(themaId);
            // The archive is unzipped, both files are deleted from the Database directory after
            // use and only the imported objects are kept.
            var zipFile = await BueffelnHelper.GetService<IWebServiceConnector>().DownloadFileAsync(fileInfo.FilePath, fileInfo.FileSize, fileInfo.CreationFileDate, null, themaId);
            var unzippedFile = BueffelnHelper.GetService<IGZipFileHandler>().Unzip(zipFile);
            BueffelnHelper.GetService<IFileHandler>().Delete(System.IO.Path.GetFileName(zipFile), DirectoryMode.Database);
            var dbData = await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().DownloadDatabase_ImportDataAsync(themaId, unzippedFile);
            BueffelnHelper.GetService<IFileHandler>().Delete(System.IO.Path.GetFileName(unzippedFile), DirectoryMode.Database);

            // The exact type check skips types derived from Thema; the result is null when no
            // Thema was imported.
            var theme = dbData.FirstOrDefault(a => a.GetType() == typeof(Bueffeln.Dtos.Database.Thema));
            return theme as Bueffeln.Dtos.Database.Thema;
        }

        private async Task<bool> ThemeIsPurchasedAsync(Thema CurrentThema)
        {
            //check if the user has already purchased the theme (but he is not connected)
            bool topicIsPaid = false;
            var inAppId = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(CurrentThema.InAppId);

            if (BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(CurrentThema))
            {
                topicIsPaid = true;
            }
            else
            {
                if (CurrentStateHandler.CurrentState.IsConnected == false)
                {
                    // When offline and not a full version, the result is false and no purchase
                    // sync is attempted.
                    return false;
                }

                topicIsPaid = await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsProductPurchasedAsync(inAppId);
            }

            if (!topicIsPaid)
            {
                // After a negative store answer, purchases are synced and only the full-version
                // state is checked again; the store is not asked a second time.
                await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();
                topicIsPaid = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(CurrentThema);
            }

            return topicIsPaid;
        }

        /// <summary>
        /// Get's AllGebiete
        /// </summary>
        /// <returns></returns>
        public async Task<List<Dtos.Logic.GebietInfoModel>> GetGebieteAsync()
        {
            var result = new List<GebietInfoModel>();

            var responseList = await BueffelnHelper.GetService<IWebServiceAccess>().GetGebiete();
            foreach (var item in responseList)
            {
                // The response mixes Gebiet and Bild objects. An image is attached only to the
                // first Gebiet already in result whose IconID equals its obj_id, so a Gebiet
                // listed after its image gets no icon from it.
                if (item is Gebiet gebiet)
                {
                    var model = new GebietInfoModel();
                    model.ID = gebiet.obj_id;
                    model.Name = gebiet.Bezeichnung;
                    model.IconID = gebiet.Icon_id;

                    result.Add(model);
                }
                else if(item is Bild img)
                {
                    var selectedModel = result.Find(g => g.IconID == img.obj_id);
                    if (selectedModel != null)
                    {
                        selectedModel.Icon = img.Daten;
                    }
                }
            }


            // Gebiete that received no icon bytes are dropped here.
            result = result.FindAll(g => g.Icon != null);

            return result;
        }

        public async Task<List<Dtos.Logic.GebietModel>> GetGebieteModelAsync()
        {
            var gebiete = await GetGebieteAsync();
            var result = new List<Dtos.Logic.GebietModel>();

            // Testers get an extra "Test" entry at the front with a fixed id and no icon; it
            // bypasses the icon filter.
            if (BueffelnHelper.GetSettings().IsTester)
            {
                var testGebiet = new GebietModel();
                testGebiet.Bezeichnung = "Test";
                testGebiet.Icon = null;
                testGebiet.obj_id = "bc195bde-9469-4bab-92b7-8a328df6147d";
                result.Add(testGebiet);
            }

            foreach (var gebiet in gebiete)
            {
                var model = new GebietModel();
                model.Bezeichnung = gebiet.Name;
                // The factory builds a new MemoryStream over the bytes on each call, so the image
                // source can be read more than once.
                model.Icon = ImageSource.FromStream(() => new System.IO.MemoryStream(gebiet.Icon));
                model.obj_id = gebiet.ID;
                result.Add(model);
            }

            return result;
        }
    }
}

/*
 * Compares local record counts for one Thema with the counts a web service reports for its
 * question catalog. It covers chapters, subchapters, questions, answers, answer choices, images,
 * videos, files and theory items. The first mismatch returns false at once; only a full match
 * reports progress 100 and returns true.
 */
using System.Threading.Tasks;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Interfaces;
using Bueffeln.Shared;

namespace Bueffeln.Logic
{
    public class KonsistenzCheckHandler : IKonsistenzCheckHandler
    {
        public async Task<bool> IsKonsistentAsync(string themaId, System.Action<double, string> progressAction = null)
        {
            progressAction?.Invoke(0, "Fragenkatalog wird geprüft");
            // Exceptions from this web service call are not caught here and reach the caller.
            WebServiceGetFragenkatalogInfoResult info = await BueffelnHelper.GetService<IWebServiceAccess>().GetFragenkatalogInfo(themaId);

            // Checks run in a fixed order and stop at the first difference, so later counts are
            // not queried after a mismatch.
            if (BueffelnHelper.GetService<IKapitelAccess>().GetAnzahlAlleKapitel(themaId) != info.Kapitelanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IUnterkapitelAccess>().GetAnzahlAlleUnterkapitel(themaId) != info.Unterkapitelanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IFrageAccess>().GetAnzahlAlleFragen(themaId) != info.Fragenanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IAntwortAccess>().GetAnzahlAlleAntworten(themaId) != info.Antwortanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IAntwortAuswahlAccess>().GetAnzahlAlleAntwortAuswahl(themaId) != info.Antwortauswahlanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IBildAccess>().GetAnzahlAlleBilder(themaId) != info.Bilderanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IVideoAccess>().GetAnzahlAlleVideos(themaId) != info.Videoanzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<IDateiAccess>().GetAnzahlAlleDateien(themaId) != info.Dateianzahl) {
                return false;
            }
            if (BueffelnHelper.GetService<ITheorieAccess>().GetAnzahlTheorieItems(themaId) != info.Theorieanzahl) {
                return false;
            }
            // Progress is reported only at 0 and 100, with no intermediate steps.
            progressAction?.Invoke(100, "");

            return true;
        }
    }
}

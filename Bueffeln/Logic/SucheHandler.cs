/*
 * Runs question searches and fetches fixed question lists, then prepares every returned item for
 * display in a list. The async search methods push the synchronous database queries onto the
 * thread pool, while the list getters run on the caller's thread. All of them pass their results
 * through SetAusgabeText, which edits the items in place.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Logic;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class SucheHandler : ISucheHandler
    {
        public async Task<List<Frage_Suchergebnis>> SearchAsync(string searchText, int maxItemCount)
        {
            // Task.Run moves the blocking query off the calling thread, so a UI caller is not held
            // while the database searches.
            return await Task.Run(() => Search(searchText, maxItemCount));
        }

#pragma warning disable CC0091
        private List<Frage_Suchergebnis> Search(string searchText, int maxItemCount)
#pragma warning restore CC0091
        {
            var result = BueffelnHelper.GetService<IFrageAccess>().Search(searchText, maxItemCount, SearchType.TextInFrage);
            // Answer texts are searched only when the question-text search finds nothing. So once
            // any question text matches, matches that exist only in answers are not returned.
            if (result.Count == 0)
            {
                result = BueffelnHelper.GetService<IFrageAccess>().Search(searchText, maxItemCount, SearchType.TextInAntworten);
            }
            SetAusgabeText(result);

            return result;
        }

        public async Task<List<Frage_Suchergebnis>> SearchNrAsync(string searchText, int maxItemCount)
        {
            return await Task.Run(() => SearchNr(searchText, maxItemCount));
        }

#pragma warning disable CC0091
        private List<Frage_Suchergebnis> SearchNr(string searchText, int maxItemCount)
#pragma warning restore CC0091
        {
            var result = BueffelnHelper.GetService<IFrageAccess>().Search(searchText, maxItemCount, SearchType.FrageNr);
            SetAusgabeText(result);
            return result;
        }

        public async Task<List<Frage_Suchergebnis>> SearchFragentypAsync(string searchText, int maxItemCount)
        {
            return await Task.Run(() => SearchFragentyp(searchText, maxItemCount));
        }

#pragma warning disable CC0091
        private List<Frage_Suchergebnis> SearchFragentyp(string searchText, int maxItemCount)
#pragma warning restore CC0091
        {
            // This initial value never reaches the query, because every branch either overwrites
            // it or returns early.
            string searchFragentyp_Number = "1";
            // A type is matched by its name, ignoring case via ToLower, or by its digit: both
            // "Zuordnung" and "5" give "5".
            if (searchText.ToLower() == "multiplechoice" || searchText == "1")
            {
                searchFragentyp_Number = "1";
            }
            else if (searchText.ToLower() == "richtigfalsch" || searchText == "2")
            {
                searchFragentyp_Number = "2";
            }
            else if (searchText.ToLower() == "lueckentext" || searchText == "3")
            {
                searchFragentyp_Number = "3";
            }
            else if (searchText.ToLower() == "auswahl" || searchText == "4")
            {
                searchFragentyp_Number = "4";
            }
            else if (searchText.ToLower() == "zuordnung" || searchText == "5")
            {
                searchFragentyp_Number = "5";
            }
            else
            {
                // Unrecognized text yields an empty list without querying the database or calling
                // SetAusgabeText.
                return new List<Frage_Suchergebnis>();
            }

            var result = BueffelnHelper.GetService<IFrageAccess>().Search(searchFragentyp_Number, maxItemCount, SearchType.Fragentyp);
            SetAusgabeText(result);
            return result;
        }

        public List<Frage_Suchergebnis> GetFalscheFragen()
        {
            var result = BueffelnHelper.GetService<IQueryAccess>().GetFalscheFragen();
            SetAusgabeText(result);
            return result;
        }

        public List<Frage_Suchergebnis> GetGemerkteFragen()
        {
            var result = BueffelnHelper.GetService<IGemerkteFrageAccess>().GetGemerkteFragen();
            SetAusgabeText(result);
            return result;
        }

        public List<Frage_Suchergebnis> GetAktualisierteFragen()
        {
            var result = BueffelnHelper.GetService<IQueryAccess>().GetAktualisierteFragen();
            SetAusgabeText(result);
            return result;
        }

#pragma warning disable CC0091
        /// <summary>
        /// Mutates the given items and returns nothing, so the caller's list is display-ready
        /// afterwards; an empty list is left untouched.
        /// </summary>
        private void SetAusgabeText(List<Frage_Suchergebnis> items)
#pragma warning restore CC0091
        {
            Color c = BueffelnHelper.GetStyle().DefaultBackgroundColor;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // Ensures exactly one trailing dot is added when missing: "12" becomes "12." and
                // "12." stays as it is. Running this twice on the same items therefore changes
                // nothing more.
                if (!item.OrgId.EndsWith("."))
                {
                    item.OrgId = item.OrgId + ".";
                }
                
                item.AusgabeText = BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(item.Fragentext);
                item.ListViewItemBackgroundColor = c;
                // Only the final element gets true: with three items, indexes 0 and 1 get false
                // and index 2 gets true.
                item.IsLastItem = i == items.Count - 1;
            }
        }
    }
}

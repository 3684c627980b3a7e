/*
 * Searches Frage_Suchergebnis lists asynchronously by text, Nr or Fragentyp, each search taking a
 * maxItemCount. It also returns three lists synchronously.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface ISucheHandler
    {
        Task<List<Frage_Suchergebnis>> SearchAsync(string searchText, int maxItemCount);
        Task<List<Frage_Suchergebnis>> SearchNrAsync(string searchText, int maxItemCount);
        Task<List<Frage_Suchergebnis>> SearchFragentypAsync(string searchText, int maxItemCount);

        /// <summary>
        /// These three lists take no search text and no count, and unlike the searches above they
        /// are not Tasks.
        /// </summary>
        List<Frage_Suchergebnis> GetFalscheFragen();
        List<Frage_Suchergebnis> GetGemerkteFragen();
        List<Frage_Suchergebnis> GetAktualisierteFragen();
    }
}

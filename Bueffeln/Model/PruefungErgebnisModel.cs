/*
 * Wraps one collection of PruefungAuswertungItem results behind a property whose setter calls
 * RaisePropertyChanged from DtoBase.
 */
using System.Collections.ObjectModel;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class PruefungErgebnisModel : DtoBase
    {
        /// <summary>
        /// Has no initializer, so the property returns null until a collection is assigned.
        /// </summary>
        ObservableCollection<PruefungAuswertungItem> pruefungsergebnisse;
        public ObservableCollection<PruefungAuswertungItem> Pruefungsergebnisse
        {
            get
            {
                return pruefungsergebnisse;
            }
            set
            {
                RaisePropertyChanged(value, ref pruefungsergebnisse, "Pruefungsergebnisse");
            }
        }
    }
}

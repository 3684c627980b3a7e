/*
 * Holds two lists of ThemenCellContent entries and a flag for showing all of them. Each is exposed
 * as a property whose setter passes the new value, the backing field by reference and the property
 * name to RaisePropertyChanged from DtoBase. Both lists start empty rather than null, so code that
 * reads them before any assignment gets a collection it can iterate or add to.
 */
using System.Collections.ObjectModel;
using Bueffeln.Controls;
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class MeineGebieteModel : DtoBase
    {
        /// <summary>
        /// Backing field for ThemenListAktiv despite its own name. The string in the setter is the
        /// property name, not the field name.
        /// </summary>
        ObservableCollection<ThemenCellContent> themenListDownloaded = new ObservableCollection<ThemenCellContent>();
        public ObservableCollection<ThemenCellContent> ThemenListAktiv
        {
            get
            {
                return themenListDownloaded;
            }
            set
            {
                RaisePropertyChanged(value, ref themenListDownloaded, "ThemenListAktiv");
            }
        }

        /// <summary>
        /// Backing field for ThemenListAlleGebiete. Like the other list, it is replaced as a whole
        /// only through the setter.
        /// </summary>
        ObservableCollection<ThemenCellContent> themenListOpen = new ObservableCollection<ThemenCellContent>();
        public ObservableCollection<ThemenCellContent> ThemenListAlleGebiete
        {
            get
            {
                return themenListOpen;
            }
            set
            {
                RaisePropertyChanged(value, ref themenListOpen, "ThemenListAlleGebiete");
            }
        }

        bool showAlleMeineGebiete;
        public bool ShowAlleMeineGebiete
        {
            get
            {
                return showAlleMeineGebiete;
            }
            set
            {
                RaisePropertyChanged(value, ref showAlleMeineGebiete, "ShowAlleMeineGebiete");
            }
        }
    }
}

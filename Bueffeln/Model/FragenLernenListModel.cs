/*
 * Holds the ObjectCellContent cells of a list, the selected cell and a list view height, each set
 * through DtoBase.RaisePropertyChanged.
 */
using System.Collections.ObjectModel;
using Bueffeln.Controls;
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class FragenLernenListModel : DtoBase
    {        
        /// <summary>
        /// Starts as an empty collection, so it is non-null unless a setter assigns null; item
        /// changes are reported by the collection itself, replacement by the setter.
        /// </summary>
        private ObservableCollection<ObjectCellContent> fragenCellList = new ObservableCollection<ObjectCellContent> ();
        public ObservableCollection<ObjectCellContent> FragenCellList { get => fragenCellList; set => RaisePropertyChanged(value, ref fragenCellList, nameof(FragenCellList)); }

        private ObjectCellContent selectedFragenCell;
        public ObjectCellContent SelectedFragenCell { get => selectedFragenCell; set => RaisePropertyChanged(value, ref selectedFragenCell, nameof(SelectedFragenCell)); }


        private double listViewHeight;
        public double ListViewHeight { get => listViewHeight; set => RaisePropertyChanged(value, ref listViewHeight, nameof(ListViewHeight)); }
    }
}

/*
 * Holds KapitelCellContent cells, a ViewKey string and a list view height. The collection starts
 * empty and, as an ObservableCollection, reports its own item changes, while replacing the whole
 * collection goes through RaisePropertyChanged.
 */
using System.Collections.ObjectModel;
using Bueffeln.Controls;
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class KapitelListModel : DtoBase
    {
        private ObservableCollection<KapitelCellContent> kapitelCellList = new ObservableCollection<KapitelCellContent>();
        public ObservableCollection<KapitelCellContent> KapitelCellList { get => kapitelCellList; set => RaisePropertyChanged(value, ref kapitelCellList, nameof(KapitelCellList)); }

        private string viewKey;
        public string ViewKey { get => viewKey; set => RaisePropertyChanged(value, ref viewKey, nameof(ViewKey)); }


        private double listViewHeight;
        public double ListViewHeight { get => listViewHeight; set => RaisePropertyChanged(value, ref listViewHeight, nameof(ListViewHeight)); }   
    }
}

/*
 * Holds KapitelCellContent cells, a ViewKey string, a list view height and a Probelernen flag. The
 * cell collection starts empty and reports its own item changes, while replacing it, like every
 * other property, goes through RaisePropertyChanged.
 */
using System.Collections.ObjectModel;
using Bueffeln.Controls;
using Bueffeln.Dtos;


namespace Bueffeln.Model
{
    public class LernenModel : DtoBase
    {
        private ObservableCollection<KapitelCellContent> kapitelCellList = new ObservableCollection<KapitelCellContent>();
        public ObservableCollection<KapitelCellContent> KapitelCellList { get => kapitelCellList; set => RaisePropertyChanged(value, ref kapitelCellList, nameof(KapitelCellList)); }


        private string viewKey;
        public string ViewKey { get => viewKey; set => RaisePropertyChanged(value, ref viewKey, nameof(ViewKey)); }       


        private double listViewHeight;
        public double ListViewHeight { get => listViewHeight; set => RaisePropertyChanged(value, ref listViewHeight, nameof(ListViewHeight)); }  
        
        
        /// <summary>
        /// A plain flag, false until set; nothing here ties it to the other properties.
        /// </summary>
        private bool probelernen;
        public bool Probelernen { get => probelernen; set => RaisePropertyChanged(value, ref probelernen, nameof(Probelernen)); }
    }
}

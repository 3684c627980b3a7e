/*
 * Holds a list of FragenListItem entries, starting empty; it is a plain List, so only replacing
 * the whole list goes through RaisePropertyChanged.
 */
using System.Collections.Generic;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class FragenListModel : DtoBase
    {
        private List<FragenListItem> fragenList = new List<FragenListItem>();
        public List<FragenListItem> FragenList { get => fragenList; set => RaisePropertyChanged(value, ref fragenList, nameof(FragenList)); }

        public FragenListModel()
        { }
    }
}

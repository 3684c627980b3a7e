/*
 * Holds a list of FragenStatistikDetailItem entries, starting empty; it is a plain List, so only
 * replacing the whole list goes through RaisePropertyChanged.
 */
using System.Collections.Generic;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class FragenStatistikDetailModel : DtoBase
    {
        private List<FragenStatistikDetailItem> fragenList = new List<FragenStatistikDetailItem>();
        public List<FragenStatistikDetailItem> FragenList { get => fragenList; set => RaisePropertyChanged(value, ref fragenList, nameof(FragenList)); }

        public FragenStatistikDetailModel()
        { }
    }
}

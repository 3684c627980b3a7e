/*
 * Holds the topic list for a selection screen as a bindable ObservableCollection. SelectedThemaId
 * is a plain auto-property, so its changes raise no notification.
 */
using System.Collections.ObjectModel;
using Bueffeln.Dtos;
using Bueffeln.Controls;

namespace Bueffeln.Model
{
    public class ThemenAuswahlModel : DtoBase
    {
        private ObservableCollection<ThemenCellContent> themenList = new ObservableCollection<ThemenCellContent>();
        public ObservableCollection<ThemenCellContent> ThemenList
        {
            get
            {
                return this.themenList;
            }
            set
            {
                RaisePropertyChanged(value, ref this.themenList, nameof(ThemenList));
            }
        }

        public string SelectedThemaId { get; set; }
    }
}

/*
 * Bindable model for one group on the theme selection screen: its ThemenGebiet row, its icon and
 * the themes listed under it, all filled by ThemenAuswahlViewModel.LoadThemenGebiete.
 */
using Bueffeln.Dtos;
using Bueffeln.Extensions.ObdaRex.Dtos;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ObdaRex.Model
{
    public class GebietModel : DtoBase
    {
        private ImageSource icon;

        public ImageSource Icon
        {
            get { return this.icon; }
            set { this.RaisePropertyChanged(value, ref icon); }
        }

        private ThemenGebiet gebiet;

        public ThemenGebiet Gebiet
        {
            get { return this.gebiet; }
            set { this.RaisePropertyChanged(value, ref gebiet); }
        }

        /// <summary>
        /// Assigning this field directly skips the setter and its RaisePropertyChanged call.
        /// </summary>
        public ObservableCollection<ThemenItemModel> themen;

        public ObservableCollection<ThemenItemModel> Themen
        {
            get { return this.themen; }
            set { this.RaisePropertyChanged(value, ref themen); }
        }

    }
}

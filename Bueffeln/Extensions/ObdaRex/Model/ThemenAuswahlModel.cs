/*
 * Bindable state of the theme selection screen: the list of groups, which is replaced as a whole
 * on each reload, and the theme last tapped.
 */
using Bueffeln.Dtos;
using System.Collections.ObjectModel;

namespace Bueffeln.Extensions.ObdaRex.Model
{
    public class ThemenAuswahlModel : DtoBase
    {
        private ObservableCollection<GebietModel> themenGebiete;

        public ObservableCollection<GebietModel> ThemenGebiete
        {
            get { return this.themenGebiete; }
            set { this.RaisePropertyChanged(value, ref themenGebiete); }
        }

        private ThemenItemModel selectedThemaModel;

        /// <summary>
        /// Set by TapItemEvent just before navigation.
        /// </summary>
        public ThemenItemModel SelectedThemaModel
        {
            get { return this.selectedThemaModel; }
            set { this.RaisePropertyChanged(value, ref selectedThemaModel); }
        }

    }
}

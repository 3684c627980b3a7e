/*
 * Bindable state for the exam area picker: the label list and the selected label, each set through
 * DtoBase's RaisePropertyChanged.
 */
using System.Collections.Generic;
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.AmateurfunkA.UI
{
    public class PruefungModelExtension : DtoBase
    {
        private string pruefungbereich_SelectedItem;

        private List<string> pruefungbereich_ItemList;

        /// <summary>
        /// PruefungsModusView matches this property's name as a string in its PropertyChanged
        /// handler, so renaming it breaks saving the selection.
        /// </summary>
        public string Pruefungbereich_SelectedItem
        {
            get { return pruefungbereich_SelectedItem; }
            set { RaisePropertyChanged(value, ref pruefungbereich_SelectedItem); }
        }

        public List<string> Pruefungbereich_ItemList
        {
            get { return pruefungbereich_ItemList; }
            set { RaisePropertyChanged(value, ref pruefungbereich_ItemList); }
        }

    }
}

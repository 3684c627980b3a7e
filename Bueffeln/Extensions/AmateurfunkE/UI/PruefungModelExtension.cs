/*
 * Holds the exam-area combo box's selected display name and its choices. Setters go through
 * DtoBase.RaisePropertyChanged so that bindings and listeners see updates.
 */
using System.Collections.Generic;
using Bueffeln.Dtos;

namespace Bueffeln.Extensions.AmateurfunkE.UI
{
    public class PruefungModelExtension : DtoBase
    {
        private string pruefungbereich_SelectedItem;
        public string Pruefungbereich_SelectedItem
        {
            get { return pruefungbereich_SelectedItem; }
            // The view listens for this property name to save the choice. It holds a display name,
            // not a setting key.
            set { RaisePropertyChanged(value, ref pruefungbereich_SelectedItem, nameof(Pruefungbereich_SelectedItem)); }
        }
        private List<string> pruefungbereich_ItemList;
        public List<string> Pruefungbereich_ItemList
        {
            get { return pruefungbereich_ItemList; }
            set { RaisePropertyChanged(value, ref pruefungbereich_ItemList, nameof(Pruefungbereich_ItemList)); }
        }
    }
}

/*
 * Plain item holding a single Text string; its setter does not go through RaisePropertyChanged.
 */
using Bueffeln.Dtos.Enums;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Gui
{
    public class ComboBoxOverlayItem : DtoBase
    {
        public string Text { get; set; }
        
    }
}

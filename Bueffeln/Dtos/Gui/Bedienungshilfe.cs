/*
 * Bindable item with a header, an image and body text; each setter passes the new value and its
 * backing field by reference to RaisePropertyChanged of DtoBase instead of assigning directly.
 */
using Xamarin.Forms;

namespace Bueffeln.Dtos.Gui
{
    public class Bedienungshilfe : DtoBase
    {
        private string headerText;
        public string HeaderText
        {
            get { return this.headerText; }
            set { RaisePropertyChanged(value, ref this.headerText); }
        }

        private ImageSource picture;
        public ImageSource Picture
        {
            get { return this.picture; }
            set { RaisePropertyChanged(value, ref this.picture); }
        }

        private string text;
        public string Text
        {
            get { return this.text; }
            set { RaisePropertyChanged(value, ref this.text); }
        }       
    }
}

using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class BueffelnSwitch : Switch
    {
        /// <summary>
        /// The switch position under the name the app uses.
        /// </summary>
        public bool Checked
        {
            get => IsToggled;
            set => IsToggled = value;
        }
    }
}

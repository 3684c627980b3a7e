/*
 * Bindable state for a calculator: the input text, the result text and two color pairs for the rad
 * and deg controls. Each setter passes the new value, its backing field and the property name to
 * DtoBase's RaisePropertyChanged.
 */
using Bueffeln.Dtos;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Taschenrechner.UI
{
    public class TaschenrechnerModel : DtoBase
    {
        private string eingabe;
        public string Eingabe { get { return eingabe; } set { RaisePropertyChanged(value, ref eingabe, nameof(Eingabe)); } }

        private string ergebnis;
        public string Ergebnis { get { return ergebnis; } set { RaisePropertyChanged(value, ref ergebnis, nameof(Ergebnis)); } }
        /// <summary>
        /// Formats 0.1 in the current culture and takes the character at index 1, so "0.1" gives
        /// "." and "0,1" gives ",".
        /// </summary>
        public string KommaToken { get { return 0.1.ToString().Substring(1, 1); } }

        /// <summary>
        /// The rad and deg pairs start inverted: rad has a dark background with white text, and deg
        /// has a white background with dark text.
        /// </summary>
        private Color radColor = Color.FromHex("363636");
        public Color RadColor { get { return radColor; } set { RaisePropertyChanged(value, ref radColor, nameof(RadColor)); } }

        private Color degColor = Color.White;
        public Color DegColor { get { return degColor; } set { RaisePropertyChanged(value, ref degColor, nameof(DegColor)); } }

        private Color radTextColor = Color.White;
        public Color RadTextColor { get { return radTextColor; } set { RaisePropertyChanged(value, ref radTextColor, nameof(RadTextColor)); } }

        private Color degTextColor = Color.FromHex("363636");
        public Color DegTextColor { get { return degTextColor; } set { RaisePropertyChanged(value, ref degTextColor, nameof(DegTextColor)); } }

    }
}

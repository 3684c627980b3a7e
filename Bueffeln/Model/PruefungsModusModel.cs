/*
 * Page state built on Xamarin.Forms types. It covers the visibility, text and color of a result,
 * an info text with its line limit and line break mode, and a flag for showing more. It also holds
 * a description height, the colors and selected item of a selection button, and a
 * PruefungAuswertung object. Every setter goes through RaisePropertyChanged from DtoBase with the
 * property's own name. Apart from the WordWrap line break mode, every field starts at its type
 * default.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.Model
{
    public class PruefungsModusModel : DtoBase
    {
        /// <summary>
        /// False at construction. It is stored separately from ErgebnisText and ErgebnisColor,
        /// which keep their values when it is hidden.
        /// </summary>
        bool isErgebnisVisible;
        public bool IsErgebnisVisible
        {
            get
            {
                return isErgebnisVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref isErgebnisVisible, "IsErgebnisVisible");
            }
        }

        string ergebnisText;
        public string ErgebnisText
        {
            get
            {
                return ergebnisText;
            }
            set
            {
                RaisePropertyChanged(value, ref ergebnisText, "ErgebnisText");
            }
        }

        string infoText;
        public string InfoText
        {
            get
            {
                return infoText;
            }
            set
            {
                RaisePropertyChanged(value, ref infoText, "InfoText");
            }
        }

        /// <summary>
        /// Starts at 0 and is not coupled to InfoTextLineBreakMode or InfoTextMehrVisible. Changing
        /// one of the three leaves the others as they are.
        /// </summary>
        int infoTextMaxLines;
        public int InfoTextMaxLines
        {
            get
            {
                return infoTextMaxLines;
            }
            set
            {
                RaisePropertyChanged(value, ref infoTextMaxLines, "InfoTextMaxLines");
            }
        }

        /// <summary>
        /// The only field here with an explicit initial value, so the property reports WordWrap
        /// until another mode is assigned.
        /// </summary>
        LineBreakMode infoTextLineBreakMode = LineBreakMode.WordWrap;
        public LineBreakMode InfoTextLineBreakMode
        {
            get
            {
                return infoTextLineBreakMode;
            }
            set
            {
                RaisePropertyChanged(value, ref infoTextLineBreakMode, "InfoTextLineBreakMode");
            }
        }

        bool infoTextMehrVisible;
        public bool InfoTextMehrVisible
        {
            get
            {
                return infoTextMehrVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref infoTextMehrVisible, "InfoTextMehrVisible");
            }
        }

        /// <summary>
        /// A Xamarin.Forms Color is a struct, so this cannot be null; until assigned it holds
        /// default(Color).
        /// </summary>
        Color ergebnisColor;

        public Color ErgebnisColor
        {
            get
            {
                return ergebnisColor;
            }
            set
            {
                RaisePropertyChanged(value, ref ergebnisColor, "ErgebnisColor");
            }
        }

        /// <summary>
        /// Starts false. The class does not link it to IsErgebnisVisible or to PruefungAuswertung
        /// being set.
        /// </summary>
        bool ergebnisButtonEnabled;

        public bool ErgebnisButtonEnabled
        {
            get
            {
                return ergebnisButtonEnabled;
            }
            set
            {
                RaisePropertyChanged(value, ref ergebnisButtonEnabled, "ErgebnisButtonEnabled");
            }
        }

        /// <summary>
        /// The class stores whatever height it is given, including 0 or negative numbers.
        /// </summary>
        int kapittelauswahlBeschreibungHeight;
        public int KapittelauswahlBeschreibungHeight
        {
            get
            {
                return kapittelauswahlBeschreibungHeight;
            }
            set
            {
                RaisePropertyChanged(value, ref kapittelauswahlBeschreibungHeight, "KapittelauswahlBeschreibungHeight");
            }
        }

        /// <summary>
        /// Button color and text color are two separate Color structs, set one by one.
        /// </summary>
        Color pruefungsauswahlButtonColor;

        public Color PruefungsauswahlButtonColor
        {
            get
            {
                return pruefungsauswahlButtonColor;
            }
            set
            {
                RaisePropertyChanged(value, ref pruefungsauswahlButtonColor, "PruefungsauswahlButtonColor");
            }
        }

        Color pruefungsauswahlButtonTextColor;

        public Color PruefungsauswahlButtonTextColor
        {
            get
            {
                return pruefungsauswahlButtonTextColor;
            }
            set
            {
                RaisePropertyChanged(value, ref pruefungsauswahlButtonTextColor, "PruefungsauswahlButtonTextColor");
            }
        }

        /// <summary>
        /// Plain string, not checked against any list of choices in this class.
        /// </summary>
        string pruefungsauswahlSelectedItem;
        public string PruefungsauswahlSelectedItem
        {
            get
            {
                return pruefungsauswahlSelectedItem;
            }
            set
            {
                RaisePropertyChanged(value, ref pruefungsauswahlSelectedItem, "PruefungsauswahlSelectedItem");
            }
        }

        /// <summary>
        /// The setter replaces the reference only. Changes made inside the existing
        /// PruefungAuswertung object do not pass through RaisePropertyChanged here.
        /// </summary>
        PruefungAuswertung pruefungAuswertung;

        public PruefungAuswertung PruefungAuswertung
        {
            get
            {
                return pruefungAuswertung;
            }
            set
            {
                RaisePropertyChanged(value, ref pruefungAuswertung, "PruefungAuswertung");
            }
        }

    }
}

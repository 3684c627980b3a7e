using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Bindable row data of the chapter list: a chapter, a sub-chapter or the "whole chapter" row
    /// of an opened chapter. Each setter raises change notification through DtoBase.
    /// </summary>
    public class KapitelCellContent : DtoBase
    {
        string number;
        public string Number
        {
            get => number;
            set => RaisePropertyChanged(value, ref number);
        }

        string text;
        public string Text
        {
            get => text;
            set => RaisePropertyChanged(value, ref text);
        }

        string anzahlFragenAnzeige;
        public string AnzahlFragenAnzeige
        {
            get => anzahlFragenAnzeige;
            set => RaisePropertyChanged(value, ref anzahlFragenAnzeige);
        }

        double rowHeight;
        public double RowHeight
        {
            get => rowHeight;
            set => RaisePropertyChanged(value, ref rowHeight);
        }

        int percent;
        public int Percent
        {
            get => percent;
            set => RaisePropertyChanged(value, ref percent);
        }

        bool isVisible;
        public bool IsVisible
        {
            get => isVisible;
            set => RaisePropertyChanged(value, ref isVisible);
        }

        /// <summary>
        /// Rows start closed, so the separator under a chapter shows until it is opened.
        /// </summary>
        bool istNichtAufgeklappt = true;
        public bool IstNichtAufgeklappt
        {
            get => istNichtAufgeklappt;
            set => RaisePropertyChanged(value, ref istNichtAufgeklappt);
        }

        bool hasUnterkapitel;
        public bool HasUnterkapitel
        {
            get => hasUnterkapitel;
            set => RaisePropertyChanged(value, ref hasUnterkapitel);
        }

        bool isGanzesKapitelLernen;
        public bool IsGanzesKapitelLernen
        {
            get => isGanzesKapitelLernen;
            set => RaisePropertyChanged(value, ref isGanzesKapitelLernen);
        }

        bool showEinkaufswagen;
        public bool ShowEinkaufswagen
        {
            get => showEinkaufswagen;
            set => RaisePropertyChanged(value, ref showEinkaufswagen);
        }

        /// <summary>
        /// Color.Default leaves the platform colours until the list highlights an opened chapter.
        /// </summary>
        Color backgroundColor = Color.Default;
        public Color BackgroundColor
        {
            get => backgroundColor;
            set => RaisePropertyChanged(value, ref backgroundColor);
        }

        Color textColor = Color.Default;
        public Color TextColor
        {
            get => textColor;
            set => RaisePropertyChanged(value, ref textColor);
        }

        Kapitel kapitel;
        public Kapitel Kapitel
        {
            get => kapitel;
            set => RaisePropertyChanged(value, ref kapitel);
        }

        /// <summary>
        /// Null on chapter rows and on the "whole chapter" row.
        /// </summary>
        Unterkapitel unterkapitel;
        public Unterkapitel Unterkapitel
        {
            get => unterkapitel;
            set => RaisePropertyChanged(value, ref unterkapitel);
        }
    }
}

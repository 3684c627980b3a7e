/*
 * Plain holder of the visual theme: named colours for text, backgrounds, separators, buttons,
 * answer states, search headers and gradients, plus a header height and six font sizes. It does
 * not derive from DtoBase and its properties are plain auto-properties, so changing a value does
 * not go through RaisePropertyChanged. Every Color starts as default(Color) and every double at 0
 * until something assigns it.
 */
using Xamarin.Forms;

namespace Bueffeln.Dtos.Logic
{
    public class Style
    {
        public Color DefaultTextColor { get; set; }

        public Color DefaultTextColorLight { get; set; }

        public Color DefaultTextColorBlue { get; set; }

        public Color DefaultBackgroundColor { get; set; }

        public Color DefaultSeperatorLineColor { get; set; }

        public Color DefaultSeperatorLineColorLight { get; set; }

        public Color RoundedButtonBackgroundColor { get; set; }

        public Color HeaderColor { get; set; }

        public Color TransparentHeaderColor { get; set; }

        public Color OverlayBackgroundColor { get; set; }

        public Color OverlayActiveTextboxColor { get; set; }

        public Color DefaultButtonColor { get; set; }

        /// <summary>
        /// Frage_RichtigBeantwortet and the next three overlap in naming with Correct,
        /// PartiallyCorrect, False and NotLearned below, but the class keeps them as independent
        /// values.
        /// </summary>
        public Color Frage_RichtigBeantwortet { get; set; }

        public Color Frage_FalschBeantwortet { get; set; }

        public Color Frage_TeilweiseRichtigBeantwortet { get; set; }

        public Color Frage_NochNichtBeantwortet { get; set; }

        public Color Pruefung_Zeitleiste_Inaktiv_Background { get; set; }

        public Color BueffelnButton_Red { get; set; }

        public Color BueffelnButton_Green { get; set; }

        public Color BueffelnButton_Gray { get; set; }

        public Color BueffelnButton_Blue { get; set; }

        public Color SelectedItemColor { get; set; }

        public Color GreenButtonColor { get; set; }

        public Color LightGreen { get; set; }

        public Color RedText { get; set; }

        /// <summary>
        /// Height of the menu header in device-independent units; declared among the font sizes,
        /// but it is not a font size.
        /// </summary>
        public double HeaderHeight { get; set; }
        /// <summary>
        /// Font sizes are doubles, matching the double FontSize of Xamarin.Forms; all six start at
        /// 0 until set.
        /// </summary>
        public double TinyFontSize { get; set; }

        public double SmallFontSize { get; set; }

        public double DefaultFontSize { get; set; }

        public double ButtonFontSize { get; set; }

        public double TitleFontSize { get; set; }

        public double HeaderFontSize { get; set; }

        /// <summary>
        /// Black, Gray, White and the basic colours that follow are separate properties, not
        /// aliases of Color.Black and its kin, so each holds whatever was assigned.
        /// </summary>
        public Color Black { get; set; }
        public Color Gray { get; set; }
        public Color White { get; set; }

        public Color LightGray { get; set; }

        public Color Blue { get; set; }
        public Color Yellow { get; set; }
        public Color Transparent { get; set; }
        public Color DefaultButton { get; set; }

        public Color DefaultButtonPressedBackground { get; set; }
        public Color DefaultBackground { get; set; }
        public Color Unselectable { get; set; }
        public Color Selected { get; set; }
        public Color ButtonUnterAusgewaehlt { get; set; }
        public Color DefaultText { get; set; }
        public Color TextWithColoredBackground { get; set; }
        public Color Correct { get; set; }
        public Color PartiallyCorrect { get; set; }
        /// <summary>
        /// A property named False is legal because identifiers are case-sensitive and only
        /// lower-case false is a keyword.
        /// </summary>
        public Color False { get; set; }
        public Color NotLearned { get; set; }
        public Color Link { get; set; }
        public Color Bar { get; set; }
        public Color LernstandInProzent { get; set; }

        public Color Search { get; set; }

        /// <summary>
        /// The SucheView_ colours come as header and line pairs for FalscheFragen and
        /// GemerkteFragen, while AktualisierteFragen has only a line colour.
        /// </summary>
        public Color SucheView_FalscheFragen_Background_HeaderColor { get; set; }
        public Color SucheView_FalscheFragen_Background_HeaderColorLine { get; set; }
        public Color SucheView_GemerkteFragen_Background_HeaderColor { get; set; }
        public Color SucheView_GemerkteFragen_Background_HeaderColorLine { get; set; }
        public Color SucheView_AktualisierteFragen_Background_HeaderColorLine { get; set; }

        /// <summary>
        /// VerlaufStart, VerlaufMitte and VerlaufEnd are three separate Color values; nothing here
        /// computes one from the others.
        /// </summary>
        public Color VerlaufStart { get; set; }
        public Color VerlaufMitte { get; set; }
        public Color VerlaufEnd { get; set; }
        public Color ProgressBar { get; set; }
        public Color Saved { get; set; }
    }
}

/*
 * Builds the visual theme the app reads. The constructor fills one Style object with colors, a
 * header height and font sizes. The colors are drawn from a small local palette, so many roles
 * share the same few colors.
 */
using Bueffeln.Dtos.Logic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class StyleHandler : IStyleHandler
    {
        /// <summary>
        /// Initialized before the constructor body runs, so LoadStyles can assign to it directly.
        /// The private setter means callers can change individual members but cannot replace the
        /// whole object.
        /// </summary>
        public Bueffeln.Dtos.Logic.Style Style { get; private set; } = new Bueffeln.Dtos.Logic.Style();

        public StyleHandler()
        {
            // All values are set once here; nothing in this class changes them later.
            LoadStyles();
        }

        /// <summary>
        /// Each role is assigned a palette variable rather than a fresh color, so editing one
        /// variable here recolors every role tied to it. For example, green drives Correct,
        /// DefaultButton, Selected, Link and several button and header colors.
        /// </summary>
        private void LoadStyles()
        {
            var green = Color.FromHex("#9BB83A");
            var lightgreen = Color.FromHex("#D8EF89");
            var red = Color.FromHex("#BB392C");
            var lightblue = Color.FromHex("#4DB8CE");
            var yellow = Color.FromHex("#E8E246");
            var lightgray = Color.FromHex("#AEAEAE");
            // Eight-digit hex strings carry an alpha component in addition to the color, so
            // transparency is part of this value and of the other eight-digit values below.
            var lightgray80 = Color.FromHex("#AEAEAE80");
            var gray = Color.FromHex("#585858");
            var white = Color.FromHex("#FFFFFF");
            var black = Color.FromHex("#0E0E0E");

            Style.DefaultTextColor = black;
            Style.DefaultTextColorLight = white;
            Style.DefaultTextColorBlue = lightblue;
            Style.DefaultBackgroundColor = white;

            Style.DefaultSeperatorLineColor = gray;
            // A few roles use one-off hex values instead of the palette, so palette edits do not
            // affect them.
            Style.DefaultSeperatorLineColorLight = Color.FromHex("#CCCCCC");
            Style.RoundedButtonBackgroundColor = green;
            Style.HeaderColor = Color.FromHex("#3E3E3E");
            Style.TransparentHeaderColor = Color.FromHex("#643E3E3E");
            Style.OverlayBackgroundColor = Color.FromHex("#99585858");
            Style.OverlayActiveTextboxColor = Color.FromHex("#4D585858");

            Style.Frage_RichtigBeantwortet = green;
            Style.Frage_FalschBeantwortet = red;
            Style.Frage_TeilweiseRichtigBeantwortet = yellow;
            Style.Frage_NochNichtBeantwortet = gray;
            Style.Pruefung_Zeitleiste_Inaktiv_Background = gray;

            Style.BueffelnButton_Red = red;
            Style.BueffelnButton_Green = green;
            Style.BueffelnButton_Gray = lightgray;
            Style.BueffelnButton_Blue = lightblue;
            Style.SelectedItemColor = green;
            Style.GreenButtonColor = green;

            Style.LightGreen = lightgreen;

            Style.RedText = red;

            Style.HeaderHeight = 50;

            // Font sizes rise from TinyFontSize to TitleFontSize. ButtonFontSize equals
            // DefaultFontSize and HeaderFontSize equals TitleFontSize, but each is set separately,
            // so changing one of a pair leaves the other as it is.
            Style.TinyFontSize = 11;
            Style.SmallFontSize = 14;
            Style.DefaultFontSize = 16;
            Style.ButtonFontSize = 16;
            Style.TitleFontSize = 18;
            Style.HeaderFontSize = 18;

            Style.Black = black;
            Style.Gray = gray;
            Style.White = white;
            Style.LightGray = lightgray;
            Style.Blue = lightblue;
            Style.Yellow = yellow;
            Style.Transparent = Color.Transparent;
            Style.DefaultButton = green;
            Style.DefaultButtonPressedBackground = white;
            Style.DefaultBackground = white;
            Style.Unselectable = lightgray;
            Style.Selected = green;
            Style.ButtonUnterAusgewaehlt = lightblue; //hellblau;
            Style.DefaultText = black;
            Style.TextWithColoredBackground = white;

            Style.Correct = green;
            Style.PartiallyCorrect = yellow;
            Style.False = red;
            Style.NotLearned = gray;
            Style.Link = green;
            Style.Bar = gray;
            Style.LernstandInProzent = lightblue;
            Style.Search = lightgray80;
            Style.SucheView_FalscheFragen_Background_HeaderColor = red;
            Style.SucheView_FalscheFragen_Background_HeaderColorLine = red;
            Style.SucheView_GemerkteFragen_Background_HeaderColor = green;
            Style.SucheView_GemerkteFragen_Background_HeaderColorLine = green;
            Style.SucheView_AktualisierteFragen_Background_HeaderColorLine = lightblue;

            // The three Verlauf entries run red, yellow, green, the same colors used for False,
            // PartiallyCorrect and Correct.
            Style.VerlaufStart = red;
            Style.VerlaufMitte = yellow;
            Style.VerlaufEnd = green;
            Style.ProgressBar = lightblue;

            Style.Saved = yellow;
        }
    }


}

/*
 * Holds the bindable state of a question screen: the question HTML with a height for its web view,
 * counts of unlearned and repeat questions, and a learning-progress percentage with its circle
 * diagram parts. It also holds three popups, each described by a visibility flag and a formatted
 * text. Every instance setter writes its backing field through DtoBase.RaisePropertyChanged with
 * the property name. The static CurrentFrageModel keeps one instance reachable without a
 * reference, and the last assignment wins.
 */
using System.Collections.ObjectModel;
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Model
{
    public class FrageModel : DtoBase
    {
        // aktuelle Frage ist notwendig, um noch eine JavascriptReference setzen zu können.
        public static FrageModel CurrentFrageModel { get; set; }
        private FrageState frageState;
        public FrageState FrageState { get => frageState; set => RaisePropertyChanged(value, ref frageState, nameof(FrageState)); }

        private string html;
        public string Html { get => html; set => RaisePropertyChanged(value, ref html, nameof(Html)); }

        /// <summary>
        /// Starts at 100 rather than 0; any other height comes only from a later set.
        /// </summary>
        private int webViewHeight = 100;
        public int WebViewHeight { get => webViewHeight; set => RaisePropertyChanged(value, ref webViewHeight, nameof(WebViewHeight)); }


        /// <summary>
        /// Plain ints with no range check, so any value, negatives included, is stored as given.
        /// </summary>
        private int anzahlUngelernteFragen;
        public int AnzahlUngelernteFragen { get => anzahlUngelernteFragen; set => RaisePropertyChanged(value, ref anzahlUngelernteFragen, nameof(AnzahlUngelernteFragen)); }

        private int anzahlWiederholungsfragen;
        public int AnzahlWiederholungsfragen { get => anzahlWiederholungsfragen; set => RaisePropertyChanged(value, ref anzahlWiederholungsfragen, nameof(AnzahlWiederholungsfragen)); }

        private int lernstandPercent;
        public int LernstandPercent { get => lernstandPercent; set => RaisePropertyChanged(value, ref lernstandPercent, nameof(LernstandPercent)); }


        /// <summary>
        /// Has no initializer, so it stays null until a collection is assigned; readers must handle
        /// null before then.
        /// </summary>
        private ObservableCollection<CircleDiagramPart> lernstandDiagramParts;
        public ObservableCollection<CircleDiagramPart> LernstandDiagramParts { get => lernstandDiagramParts; set => RaisePropertyChanged(value, ref lernstandDiagramParts, nameof(LernstandDiagramParts)); }


        /// <summary>
        /// Each popup is a flag plus a FormattedString that are set independently, so a visible
        /// popup carries whatever text was assigned last, or null if none was.
        /// </summary>
        private bool frageNeuPopupVisible;
        public bool FrageNeuPopupVisible { get => frageNeuPopupVisible; set => RaisePropertyChanged(value, ref frageNeuPopupVisible, nameof(FrageNeuPopupVisible)); }

        private Xamarin.Forms.FormattedString frageNeuPopupText;
        public Xamarin.Forms.FormattedString FrageNeuPopupText { get => frageNeuPopupText; set => RaisePropertyChanged(value, ref frageNeuPopupText, nameof(FrageNeuPopupText)); }


        private bool lernstandPopupVisible;
        public bool LernstandPopupVisible { get => lernstandPopupVisible; set => RaisePropertyChanged(value, ref lernstandPopupVisible, nameof(LernstandPopupVisible)); }

        private Xamarin.Forms.FormattedString lernstandPopupText;
        public Xamarin.Forms.FormattedString LernstandPopupText { get => lernstandPopupText; set => RaisePropertyChanged(value, ref lernstandPopupText, nameof(LernstandPopupText)); }


        private bool frageWiederholenPopupVisible;
        public bool FrageWiederholenPopupVisible { get => frageWiederholenPopupVisible; set => RaisePropertyChanged(value, ref frageWiederholenPopupVisible, nameof(FrageWiederholenPopupVisible)); }

        private Xamarin.Forms.FormattedString frageWiederholenPopupText;
        public Xamarin.Forms.FormattedString FrageWiederholenPopupText { get => frageWiederholenPopupText; set => RaisePropertyChanged(value, ref frageWiederholenPopupText, nameof(FrageWiederholenPopupText)); }
    }
}

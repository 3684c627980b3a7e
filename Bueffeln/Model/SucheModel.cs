/*
 * Holds the bindable state of the search screen: the search text, the result list, and three
 * further question lists. Each of those lists has a header text, icon, button text color and
 * expanded flag; the results section has a header text, icon and expanded flag. Every setter
 * passes its value and name to RaisePropertyChanged from DtoBase, so bindings in the search view
 * follow each change. The copy constructor produces a snapshot holding the search text, the result
 * header, the four expanded flags and per-item copies of the result list.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Bueffeln.Model
{
    public class SucheModel : DtoBase
    {
        /// <summary>
        /// Header text of the results section; it is the only header text the copy constructor
        /// carries over.
        /// </summary>
        private string headerText_Suchergebnisse;
        public string HeaderText_Suchergebnisse
        {
            get
            {
                return this.headerText_Suchergebnisse;
            }
            set
            {
                RaisePropertyChanged(value, ref this.headerText_Suchergebnisse, nameof(HeaderText_Suchergebnisse));
            }

        }

        /// <summary>
        /// Icon of the results section; the copy constructor leaves it null in a snapshot.
        /// </summary>
        private ImageSource icon_Suchergebnisse;
        public ImageSource Icon_Suchergebnisse
        {
            get
            {
                return this.icon_Suchergebnisse;
            }
            set
            {
                RaisePropertyChanged(value, ref this.icon_Suchergebnisse, nameof(Icon_Suchergebnisse));
            }
        }

        /// <summary>
        /// One expanded flag per section; a snapshot keeps all four, though of the collections only
        /// ResultList is copied.
        /// </summary>
        private bool isSuchergebnisseExpanded;
        public bool IsSuchergebnisseExpanded
        {
            get
            {
                return this.isSuchergebnisseExpanded;
            }
            set
            {
                RaisePropertyChanged(value, ref this.isSuchergebnisseExpanded, nameof(IsSuchergebnisseExpanded));
            }
        }

        private bool isFalscheFragenExpanded;
        public bool IsFalscheFragenExpanded
        {
            get
            {
                return this.isFalscheFragenExpanded;
            }
            set
            {
                RaisePropertyChanged(value, ref this.isFalscheFragenExpanded, nameof(IsFalscheFragenExpanded));
            }
        }

        private bool isGemerkteFragenExpanded;
        public bool IsGemerkteFragenExpanded
        {
            get
            {
                return this.isGemerkteFragenExpanded;
            }
            set
            {
                RaisePropertyChanged(value, ref this.isGemerkteFragenExpanded, nameof(IsGemerkteFragenExpanded));
            }
        }

        private bool isAktualisierteExpanded;
        public bool IsAktualisierteExpanded
        {
            get
            {
                return this.isAktualisierteExpanded;
            }
            set
            {
                RaisePropertyChanged(value, ref this.isAktualisierteExpanded, nameof(IsAktualisierteExpanded));
            }
        }

        /// <summary>
        /// The wrong-questions section is described by this header text, an icon and a button text
        /// color, the same trio used for the updated and remembered sections.
        /// </summary>
        private string headerText_FalscheFragen;
        public string HeaderText_FalscheFragen
        {
            get
            {
                return this.headerText_FalscheFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.headerText_FalscheFragen, nameof(HeaderText_FalscheFragen));
            }
        }

        private ImageSource icon_FalscheFragen;
        public ImageSource Icon_FalscheFragen
        {
            get
            {
                return this.icon_FalscheFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.icon_FalscheFragen, nameof(Icon_FalscheFragen));
            }
        }

        /// <summary>
        /// Color is a struct, so until set this holds default(Color) rather than a style color.
        /// </summary>
        private Color buttonTextColor_FalscheFragen;
        public Color ButtonTextColor_FalscheFragen
        {
            get
            {
                return this.buttonTextColor_FalscheFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.buttonTextColor_FalscheFragen, nameof(ButtonTextColor_FalscheFragen));
            }
        }

        /// <summary>
        /// Header text, icon and button color for the updated-questions section, none of them
        /// copied into snapshots.
        /// </summary>
        private string headerText_AktualisierteFragen;
        public string HeaderText_AktualisierteFragen
        {
            get
            {
                return this.headerText_AktualisierteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.headerText_AktualisierteFragen, nameof(HeaderText_AktualisierteFragen));
            }
        }

        private ImageSource icon_AktualisierteFragen;
        public ImageSource Icon_AktualisierteFragen
        {
            get
            {
                return this.icon_AktualisierteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.icon_AktualisierteFragen, nameof(Icon_AktualisierteFragen));
            }
        }

        private Color buttonTextColor_AktualisierteFragen;
        public Color ButtonTextColor_AktualisierteFragen
        {
            get
            {
                return this.buttonTextColor_AktualisierteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.buttonTextColor_AktualisierteFragen, nameof(ButtonTextColor_AktualisierteFragen));
            }
        }

        /// <summary>
        /// Header text, icon and button color for the remembered-questions section, none of them
        /// copied into snapshots.
        /// </summary>
        private string headerText_GemerkteFragen;
        public string HeaderText_GemerkteFragen
        {
            get
            {
                return this.headerText_GemerkteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.headerText_GemerkteFragen, nameof(HeaderText_GemerkteFragen));
            }
        }

        private ImageSource icon_GemerkteFragen;
        public ImageSource Icon_GemerkteFragen
        {
            get
            {
                return this.icon_GemerkteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.icon_GemerkteFragen, nameof(Icon_GemerkteFragen));
            }
        }

        private Color buttonTextColor_GemerkteFragen;
        public Color ButtonTextColor_GemerkteFragen
        {
            get
            {
                return this.buttonTextColor_GemerkteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.buttonTextColor_GemerkteFragen, nameof(ButtonTextColor_GemerkteFragen));
            }
        }

        /// <summary>
        /// Leaves the collections as the empty ObservableCollections from their initializers,
        /// strings and icons null and flags false.
        /// </summary>
        public SucheModel()
        {

        }

        /// <summary>
        /// Builds a snapshot of the search state. Scalar values go through the setters, and each
        /// result is replaced by what its Copy method returns, cast back to Frage_Suchergebnis.
        /// sucheModelSource and its ResultList must be non-null.
        /// </summary>
        public SucheModel(SucheModel sucheModelSource)
        {
            this.HeaderText_Suchergebnisse = sucheModelSource.HeaderText_Suchergebnisse;

            this.IsSuchergebnisseExpanded = sucheModelSource.IsSuchergebnisseExpanded;
            this.IsAktualisierteExpanded = sucheModelSource.IsAktualisierteExpanded;
            this.IsGemerkteFragenExpanded = sucheModelSource.IsGemerkteFragenExpanded;
            this.IsFalscheFragenExpanded = sucheModelSource.IsFalscheFragenExpanded;

            this.SearchText = sucheModelSource.SearchText;

            // A new collection replaces the initializer's, so the snapshot never shares the
            // source's list instance. SelectedResult, the three other lists, the icons and the
            // colors keep their defaults.
            this.ResultList = new ObservableCollection<Frage_Suchergebnis>();
            foreach (Frage_Suchergebnis item in sucheModelSource.ResultList)
            {
                this.ResultList.Add((Frage_Suchergebnis)item.Copy());
            }
        }

        /// <summary>
        /// The three section lists start empty and are swapped whole through their setters.
        /// Replacing a list notifies bindings of the property, while additions are reported by the
        /// ObservableCollection itself.
        /// </summary>
        private ObservableCollection<Frage_Suchergebnis> falscheFragen = new ObservableCollection<Frage_Suchergebnis>();
        public ObservableCollection<Frage_Suchergebnis> FalscheFragen
        {
            get
            {
                return this.falscheFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.falscheFragen, nameof(FalscheFragen));
            }
        }

        private ObservableCollection<Frage_Suchergebnis> gemerkteFragen = new ObservableCollection<Frage_Suchergebnis>();
        public ObservableCollection<Frage_Suchergebnis> GemerkteFragen
        {
            get
            {
                return this.gemerkteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.gemerkteFragen, nameof(GemerkteFragen));
            }
        }

        private ObservableCollection<Frage_Suchergebnis> aktualisierteFragen = new ObservableCollection<Frage_Suchergebnis>();
        public ObservableCollection<Frage_Suchergebnis> AktualisierteFragen
        {
            get
            {
                return this.aktualisierteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref this.aktualisierteFragen, nameof(AktualisierteFragen));
            }
        }

        /// <summary>
        /// Holds the search hits; the copy constructor rebuilds this list item by item.
        /// </summary>
        private ObservableCollection<Frage_Suchergebnis> resultList = new ObservableCollection<Frage_Suchergebnis>();
        public ObservableCollection<Frage_Suchergebnis> ResultList
        {
            get
            {
                return this.resultList;
            }
            set
            {
                RaisePropertyChanged(value, ref this.resultList, nameof(ResultList));
            }
        }

        /// <summary>
        /// The hit currently selected, null until set and not carried into snapshots.
        /// </summary>
        private Frage_Suchergebnis selectedResult;
        public Frage_Suchergebnis SelectedResult
        {
            get
            {
                return this.selectedResult;
            }
            set
            {
                RaisePropertyChanged(value, ref this.selectedResult, nameof(SelectedResult));
            }
        }

        /// <summary>
        /// Text entered for the search, copied unchanged into snapshots.
        /// </summary>
        private string searchText;
        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                RaisePropertyChanged(value, ref this.searchText, nameof(SearchText));
            }
        }
    }
}

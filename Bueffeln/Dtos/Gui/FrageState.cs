/*
 * Bindable state of one question on screen: the Frage row, its header text, the answer rows, the
 * possible selections, the answers given so far, the user's text input, the scroll position, the
 * AbfrageStatus, and flags for IsCorrect, HasUserInput, IsFrageGemerkt and IsFrageMarkiert. Most
 * setters pass through RaisePropertyChanged of DtoBase, while MoeglicheAntworten, UserInput,
 * ScrollHeight and KapitelNr are plain auto-properties. The list members start as empty lists
 * rather than null.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using System.Collections.Generic;

namespace Bueffeln.Dtos.Gui
{
    public class FrageState : DtoBase
    {
        private Frage frage;
        public Frage Frage
        {
            get { return this.frage; }
            set { RaisePropertyChanged(value, ref this.frage); }
        }

        private string frageHeaderText;
        public string FrageHeaderText
        {
            get { return this.frageHeaderText; }
            set { RaisePropertyChanged(value, ref this.frageHeaderText); }
        }

        /// <summary>
        /// The backing list starts empty, so reading Antworten before any assignment yields an
        /// empty list.
        /// </summary>
        private List<Antwort> antworten = new List<Antwort>();

        /// <summary>
        /// Auto-property, so replacing this list bypasses RaisePropertyChanged.
        /// </summary>
        public List<AntwortAuswahl> MoeglicheAntworten { get; set; } = new List<AntwortAuswahl>();

        public List<Antwort> Antworten
        {
            get { return this.antworten; }
            set { RaisePropertyChanged(value, ref this.antworten); }
        }

        /// <summary>
        /// Items are typed object, so the given answers can be of any kind and readers have to cast
        /// them.
        /// </summary>
        private List<object> gegebeneAntworten = new List<object>();
        public List<object> GegebeneAntworten
        {
            get
            {
                return gegebeneAntworten;
            }
            set { RaisePropertyChanged(value, ref this.gegebeneAntworten); }
        }

        /// <summary>
        /// Set without RaisePropertyChanged, unlike HasUserInput.
        /// </summary>
        public string UserInput { get; set; }

        /// <summary>
        /// Scroll position of the question page; 0, as for every new state, scrolls it to the top.
        /// </summary>
        public double ScrollHeight { get; set; }

        private AbfrageStatus abfrageStatus;
        public AbfrageStatus AbfrageStatus
        {
            get { return this.abfrageStatus; }
            set { RaisePropertyChanged(value, ref this.abfrageStatus); }
        }

        private bool isCorrect;
        public bool IsCorrect
        {
            get { return this.isCorrect; }
            set { RaisePropertyChanged(value, ref this.isCorrect); }
        }

        private bool hasUserInput;
        public bool HasUserInput
        {
            get { return this.hasUserInput; }
            set { RaisePropertyChanged(value, ref this.hasUserInput); }
        }

        private bool isFrageGemerkt;
        public bool IsFrageGemerkt
        {
            get { return this.isFrageGemerkt; }
            set { RaisePropertyChanged(value, ref this.isFrageGemerkt); }
        }

        private bool isFrageMarkiert;
        public bool IsFrageMarkiert
        {
            get { return this.isFrageMarkiert; }
            set { RaisePropertyChanged(value, ref this.isFrageMarkiert); }
        }


        public int KapitelNr { get; set; }
    }
}

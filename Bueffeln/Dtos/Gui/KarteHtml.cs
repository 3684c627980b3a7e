/*
 * Bindable bundle of six content strings for a card: StateContent, HeaderContent, FrageContent,
 * AntwortContent, ResolveButtonContent and HinweisContent, each set through RaisePropertyChanged
 * of DtoBase.
 */
namespace Bueffeln.Dtos.Gui
{
    public class KarteHtml : DtoBase
    {
        /// <summary>
        /// Every part starts as string.Empty rather than null, so consumers can concatenate or
        /// render it before any assignment.
        /// </summary>
        private string stateContent = string.Empty;
        public string StateContent
        {
            get { return this.stateContent; }
            set { RaisePropertyChanged(value, ref this.stateContent); }
        }

        private string headerContent = string.Empty;
        public string HeaderContent
        {
            get { return this.headerContent; }
            set { RaisePropertyChanged(value, ref this.headerContent); }
        }

        /// <summary>
        /// FrageContent and AntwortContent are separate parts, so either can be replaced without
        /// touching the other.
        /// </summary>
        private string frageContent = string.Empty;
        public string FrageContent
        {
            get { return this.frageContent; }
            set { RaisePropertyChanged(value, ref this.frageContent); }
        }

        private string antwortContent = string.Empty;
        public string AntwortContent
        {
            get { return this.antwortContent; }
            set { RaisePropertyChanged(value,ref this.antwortContent); }
        }

        private string resolveButtonContent = string.Empty;
        public string ResolveButtonContent
        {
            get { return this.resolveButtonContent; }
            set { RaisePropertyChanged(value, ref this.resolveButtonContent); }
        }

        private string hinweisContent = string.Empty;
        public string HinweisContent
        {
            get { return this.hinweisContent; }
            set { RaisePropertyChanged(value, ref this.hinweisContent); }
        }
       
    }
}

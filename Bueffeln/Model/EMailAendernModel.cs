/*
 * Holds four bindable values: password text, e-mail text, a button lock flag and an e-mail error
 * text. Each is written only through DtoBase.RaisePropertyChanged with its backing field and
 * property name, and no validation happens here.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class EMailAendernModel : DtoBase
    {
        private string pwd;
        public string Pwd { get => pwd; set => RaisePropertyChanged(value, ref pwd, nameof(Pwd)); }

        private string email;
        public string EMail { get => email; set => RaisePropertyChanged(value, ref email, nameof(EMail)); }

        /// <summary>
        /// Starts false, so the button begins unlocked until some caller sets it.
        /// </summary>
        private bool buttonLocked;
        public bool ButtonLocked { get => buttonLocked; set => RaisePropertyChanged(value, ref buttonLocked, nameof(ButtonLocked)); }

        private string emailFehler;
        public string EMailFehler { get => emailFehler; set => RaisePropertyChanged(value, ref emailFehler, nameof(EMailFehler)); }

        public EMailAendernModel()
        {
        }
    }    
}

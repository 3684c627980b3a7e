/*
 * Keeps the input of a registration form: user name, e-mail, a password and its repetition, two
 * checkboxes and a lock flag for the register button. Each property is stored through
 * RaisePropertyChanged from DtoBase. The class validates nothing: it does not compare Kennwort
 * with KennwortWiederholen, test the e-mail form or require AgbAkzeptiert.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class RegisterModel : DtoBase
    {
        string benutzername;
        public string Benutzername
        {
            get
            {
                return benutzername;
            }
            set
            {
                RaisePropertyChanged(value, ref benutzername, "Benutzername");
            }
        }

        string email;

        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                RaisePropertyChanged(value, ref email, "Email");
            }
        }

        string kennwort;

        public string Kennwort
        {
            get
            {
                return kennwort;
            }
            set
            {
                RaisePropertyChanged(value, ref kennwort, "Kennwort");
            }
        }

        /// <summary>
        /// A separate field from kennwort. Setting one never copies the value into the other.
        /// </summary>
        string kennwortWiederholen;

        public string KennwortWiederholen
        {
            get
            {
                return kennwortWiederholen;
            }
            set
            {
                RaisePropertyChanged(value, ref kennwortWiederholen, "KennwortWiederholen");
            }
        }

        /// <summary>
        /// Starts false, so a new model reports AgbAkzeptiert as false until it is set.
        /// </summary>
        bool agbAkzeptiert;

        public bool AgbAkzeptiert
        {
            get
            {
                return agbAkzeptiert;
            }
            set
            {
                RaisePropertyChanged(value, ref agbAkzeptiert, "AgbAkzeptiert");
            }
        }


        /// <summary>
        /// Also false by default and independent of AgbAkzeptiert.
        /// </summary>
        bool newsletter;

        public bool Newsletter
        {
            get
            {
                return newsletter;
            }
            set
            {
                RaisePropertyChanged(value, ref newsletter, "Newsletter");
            }
        }

        /// <summary>
        /// False at construction. Nothing in this class sets it back after it has been locked.
        /// </summary>
        bool registerButtonLocked;

        public bool RegisterButtonLocked
        {
            get
            {
                return registerButtonLocked;
            }
            set
            {
                RaisePropertyChanged(value, ref registerButtonLocked, "RegisterButtonLocked");
            }
        }


    }
}

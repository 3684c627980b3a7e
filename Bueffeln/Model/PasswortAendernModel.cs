/*
 * Keeps the entries of a password change form: the old password, two new password entries, an
 * error text and a button lock flag. All of them except Benutzername are stored through
 * RaisePropertyChanged from DtoBase. Nothing here compares NewPwd1 with NewPwd2 or checks OldPwd;
 * the setters store whatever they receive, null included.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class PasswortAendernModel : DtoBase
    {
        string oldPwd;
        public string OldPwd
        {
            get
            {
                return oldPwd;
            }
            set
            {
                RaisePropertyChanged(value, ref oldPwd, "OldPwd");
            }
        }
        string newPwd1;
        public string NewPwd1
        {
            get
            {
                return newPwd1;
            }
            set
            {
                RaisePropertyChanged(value, ref newPwd1, "NewPwd1");
            }
        }
        string newPwd2;

        public string NewPwd2
        {
            get
            {
                return newPwd2;
            }
            set
            {
                RaisePropertyChanged(value, ref newPwd2, "NewPwd2");
            }
        }

        /// <summary>
        /// Auto-property. Setting it does not go through RaisePropertyChanged, unlike the other
        /// properties in this class.
        /// </summary>
        public string Benutzername { get; set; }


        string fehlerText;
        public string FehlerText
        {
            get
            {
                return fehlerText;
            }
            set
            {
                RaisePropertyChanged(value, ref fehlerText, "FehlerText");
            }
        }

        /// <summary>
        /// Starts as false. The class never sets it itself, so whoever holds the model does the
        /// locking and unlocking.
        /// </summary>
        bool buttonLocked;

        public bool ButtonLocked
        {
            get
            {
                return buttonLocked;
            }
            set
            {
                RaisePropertyChanged(value, ref buttonLocked, "ButtonLocked");
            }
        }

    }
}

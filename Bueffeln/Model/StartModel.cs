/*
 * Three flags that choose which of the login, register and password reset areas is shown, each set
 * through RaisePropertyChanged from DtoBase. Only ShowLoginArea starts true, so a new model
 * reports the login area as shown and the other two as hidden.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class StartModel : DtoBase
    {
        /// <summary>
        /// Nothing here keeps the flags exclusive. Setting one to true leaves the others unchanged,
        /// so switching areas means setting each flag.
        /// </summary>
        bool showRegisterArea;
        public bool ShowRegisterArea
        {
            get
            {
                return showRegisterArea;
            }
            set
            {
                RaisePropertyChanged(value, ref showRegisterArea, "ShowRegisterArea");
            }
        }

        bool showLoginArea = true;
        public bool ShowLoginArea
        {
            get
            {
                return showLoginArea;
            }
            set
            {
                RaisePropertyChanged(value, ref showLoginArea, "ShowLoginArea");
            }
        }

        bool showPwVergessenArea;
        public bool ShowPwVergessenArea
        {
            get
            {
                return showPwVergessenArea;
            }
            set
            {
                RaisePropertyChanged(value, ref showPwVergessenArea, "ShowPwVergessenArea");
            }
        }


    }
}

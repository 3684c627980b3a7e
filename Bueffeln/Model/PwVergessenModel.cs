/*
 * Holds one e-mail string whose setter passes it to RaisePropertyChanged from DtoBase; it starts
 * null.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class PwVergessenModel : DtoBase
    {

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




    }
}

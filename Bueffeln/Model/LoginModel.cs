/*
 * Holds the entered user name and password as strings and a lock flag for the login button, each
 * stored through DtoBase.RaisePropertyChanged; no validation happens here.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class LoginModel : DtoBase
    {
        private string benutzername;
        public string Benutzername { get => benutzername; set => RaisePropertyChanged(value, ref benutzername, nameof(Benutzername)); }

        private string kennwort;
        public string Kennwort { get => kennwort; set => RaisePropertyChanged(value, ref kennwort, nameof(Kennwort)); }

        private bool loginButtonLocked;
        public bool LoginButtonLocked { get => loginButtonLocked; set => RaisePropertyChanged(value, ref loginButtonLocked, nameof(LoginButtonLocked)); }
    }
}

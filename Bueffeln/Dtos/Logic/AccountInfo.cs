/*
 * Holds a user name, a token and a logged-in flag.
 */
namespace Bueffeln.Dtos.Logic
{
    public class AccountInfo
    {
        public string Username { get; set; }
        public string Token { get; set; }
        public bool IsLoggedIn { get; set; }
    }

}

/*
 * Declares reading account info, with the token on request, and storing username and token.
 */
using Bueffeln.Dtos.Logic;

namespace Bueffeln
{
    public interface IAccountHelper
    {
        AccountInfo GetAccountInfo(bool withToken = false);
        void SetAccountData(string username, string token);
    }
}

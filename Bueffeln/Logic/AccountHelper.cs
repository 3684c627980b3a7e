/*
 * Reads and writes the web-sync credentials held in the settings object, decrypting them on read
 * and encrypting them on write through the crypto handler service, and derives a logged-in flag
 * from what it finds.
 */
using System;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;
using Bueffeln.Interfaces;

namespace Bueffeln.Logic
{
    public class AccountHelper : IAccountHelper
    {
        /// <summary>
        /// Logged in means a username exists and, only when the token was requested, a token too;
        /// any exception, decryption failures included, yields IsLoggedIn false with whatever
        /// fields were already filled.
        /// </summary>
        public AccountInfo GetAccountInfo(bool withToken = false)
        {
            var accountInfo = new AccountInfo();

            try
            {
                var account = BueffelnHelper.GetSettings();

                accountInfo.Username = BueffelnHelper.GetService<ICryptoHandler>(true)
                    .Decrypt(account.WebSyncUserName);

                if (withToken)
                    accountInfo.Token =
                        BueffelnHelper.GetService<ICryptoHandler>(true).Decrypt(account.WebSyncToken);

                accountInfo.IsLoggedIn = !string.IsNullOrEmpty(accountInfo.Username) &&
                                         (string.IsNullOrEmpty(accountInfo.Token) == false || withToken == false);
            }
            catch (Exception)
            {
                accountInfo.IsLoggedIn = false;
            }

            return accountInfo;
        }

        /// <summary>
        /// Encryption errors are reported, not thrown; if encrypting the token fails, the username
        /// assigned just before stays changed.
        /// </summary>
        public void SetAccountData(string username, string token)
        {
            try
            {
                var accountModel = BueffelnHelper.GetSettings();
                accountModel.WebSyncUserName = BueffelnHelper.GetService<ICryptoHandler>(true).Encrypt(username);
                accountModel.WebSyncToken = BueffelnHelper.GetService<ICryptoHandler>(true).Encrypt(token);
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "AccountHelper => SetAccountData: verschlüsseln fehlgeschlagen");
            }
        }
    }
}

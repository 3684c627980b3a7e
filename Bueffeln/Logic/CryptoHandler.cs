using System;
using System.Security.Cryptography;
using System.Text;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Encrypts the stored account data (user name, token, password) with AES; the result is
    /// Base64 of a fresh IV followed by the cipher text. Empty values stay empty, so settings that
    /// were never filled decrypt to "".
    /// </summary>
    public class CryptoHandler : ICryptoHandler
    {
        private static readonly byte[] key = Rfc2898DeriveBytes.Pbkdf2("Bueffeln.Settings.Account", Encoding.UTF8.GetBytes("Bueffeln.Salt"), 10000, HashAlgorithmName.SHA256, 32);

        public string Encrypt(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(data), aes.IV);
                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public string Decrypt(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            var bytes = Convert.FromBase64String(data);
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, iv.Length, bytes.Length - iv.Length), iv));
            }
        }
    }
}

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Cryptography
{
    /// <summary>
    /// Encrypts the query string of a URL with AES under a key derived from a password, so a URL shown to a
    /// user does not reveal its parameters. The cipher text is salt, IV and encrypted query, in Base64.
    /// </summary>
    public class UrlCrypter
    {
        private readonly string password;

        public UrlCrypter(string password)
        {
            this.password = password;
        }

        /// <summary>
        /// Replaces the part after '?' by its cipher text, URL-encoded if urlEncode is set. A URL without a
        /// query string is returned unchanged.
        /// </summary>
        public string EncryptQueryString(string url, bool urlEncode)
        {
            int pos = url.IndexOf('?');
            if (pos < 0)
                return url;

            string cipherText = Encrypt(url.Substring(pos + 1));
            return url.Substring(0, pos + 1) + (urlEncode ? HttpUtility.UrlEncode(cipherText) : cipherText);
        }

        private string Encrypt(string plainText)
        {
            using (var keyBytes = new Rfc2898DeriveBytes(password, 16, 1000))
            using (Aes aes = Aes.Create())
            using (var memoryStream = new MemoryStream())
            {
                aes.Key = keyBytes.GetBytes(32);
                memoryStream.Write(keyBytes.Salt, 0, keyBytes.Salt.Length);
                memoryStream.Write(aes.IV, 0, aes.IV.Length);
                using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                }
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }
}

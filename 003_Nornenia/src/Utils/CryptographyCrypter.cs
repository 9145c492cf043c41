/*
 * Static and instance wrappers that pass strings to RijndaelSimple's fixed-parameter Encrypt and
 * Decrypt, so text round-trips through Base64 ciphertext.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Nornenia.Utils
{
    class CryptographyCrypter
    {
        private static byte[] key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER");
        

        public CryptographyCrypter()
        {
        }

        public static string decrypt(string s)
        {
            return RijndaelSimple.Decrypt(s);
        }
        public static string encrypt(string s)
        {
            return RijndaelSimple.Encrypt(s);
        }
        public String encrypt2(String s)
        {
            return RijndaelSimple.Encrypt(s);
        }

    }
}

/*
 * Console entry point that round-trips a sample text through RijndaelSimple's explicit-parameter
 * Encrypt and Decrypt and logs the plaintext, ciphertext and result at debug level.
 */
using System;

using log4net;

namespace Nornenia.Utils
{
    class RijndaelSimpleTest
    {
        private static readonly ILog log = LogManager.GetLogger("RijndaelSimpleTest"); 


        public RijndaelSimpleTest()
        {
        }

        [STAThread]
        static void Main(string[] args)
        {
            String plainText = "hallo String";     // original plaintext

            String passPhrase = "PASSPHRASE_PLACEHOLDER";        // can be any string
            String saltValue = "SALT_PLACEHOLDER";        // can be any string
            String hashAlgorithm = "SHA1";             // can be "MD5"
            int passwordIterations = 2;                  // can be any number
            String initVector = "IV_PLACEHOLDER16";    // must be 16 bytes
            int keySize = 256;                // can be 192 or 128

            log.Debug(string.Format("Klartext: '{0}'", plainText));
            // Decrypt must receive exactly the same passphrase, salt, hash, iterations, vector and
            // key size; keySize 256 yields a 32-byte key (256 / 8).
            String ct = RijndaelSimple.Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
            log.Debug(string.Format("Cipher: '{0}'", ct));
            plainText = RijndaelSimple.Decrypt(ct, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
            log.Debug(string.Format("Ergebnis: '{0}'", plainText));
        }
    }
}

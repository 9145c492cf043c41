using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using PAMSERVUTILLib;

namespace Nornenia.Utils
{
    /// <summary>
    /// Składnik odszyfrowujący hasła szyfrowane za pomocą narzędzia NORNENIACrypter
    /// oraz szyfrujący do postaci tekstowej
    /// </summary>
    public class Crypter
    {
        /// <summary>
        /// Dostawca szyfrowania
        /// </summary>
        public enum CryptoProvider
        {
            /// <summary>
            /// Szyfr komponentu NORNENIAServUtil
            /// </summary>
            NorneniaServUtil,
        }

        /// <summary>
        /// The CLSID lookup is cached after the first success; if two threads race, each may do the
        /// lookup once.
        /// </summary>
        private static Type typeOfNorneniaServClass;

        /// <summary>
        /// Inicjuje instancję obiektu z klasy
        /// </summary>
        /// <returns>Zainicjalizowany obiekt</returns>
        private static object TryCreateComInstance()
        {
            object ret = null;

            try
            {
                if (typeOfNorneniaServClass == null)
                    typeOfNorneniaServClass = Type.GetTypeFromCLSID(new Guid("36225929-2E70-4C21-AA10-A7F38A554DF2"), true);
                ret = Activator.CreateInstance(typeOfNorneniaServClass);
            }
            catch (Exception ex)
            {
                throw new Exception("Error occurs when initializing PAMIUDO object!", ex);
            }

            return ret;
        }


        /// <summary>
        /// Szyfruje string
        /// </summary>
        /// <param name="p"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static object Encrypt(CryptoProvider p, string s)
        {
            // The only provider value; any other returns null.
            if (p == CryptoProvider.NorneniaServUtil)
            {
                // A fresh COM object is made per call and released in finally, so none outlives
                // the call.
                INorneniaCrypto crypto = new PAMSERVUTILLib.NorneniaCryptoClass();
                object ret;
                try
                {
                    ret = crypto.get_EncryptString(s);
                }
                finally
                {
                    // Zwalnia wewnętrzny native object. Bez tego się wywalało z badpointer na MTA
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(crypto);
                }
                return ret;
            }
            else
                return null;
        }

        /// <summary>
        /// Odszyfrowuje object
        /// </summary>
        /// <param name="p"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string Decrypt(CryptoProvider p, object o)
        {
            if (p == CryptoProvider.NorneniaServUtil)
            {
                INorneniaCrypto crypto = new PAMSERVUTILLib.NorneniaCryptoClass();
                string ret;
                try
                {
                    // The encrypted value is passed as an object, in the same form Encrypt returns
                    // it.
                    ret = crypto.get_DecryptString(o);
                }
                finally
                {
                    // Zwalnia wewnętrzny native object. Bez tego się wywalało z badpointer na MTA
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(crypto);
                }
                return ret;
            }
            else
                return null;
        }
    }
}

using System;
using System.Security.Cryptography;

namespace dorvatra.common
{
    /// <summary>
    /// Checks the licence server's signature over the licence data with the program's public
    /// RSA key. No key is in this repository: it is set when the program ships, and without it
    /// every signature is refused.
    /// </summary>
    public static class CryptoUtils
    {
        /// <summary>
        /// The public key of the licence server as RSA key XML.
        /// </summary>
        private static readonly string PublicKeyXml = "";

        /// <summary>
        /// True only when pSignature (base64) is a valid SHA-256 RSA signature of pData.
        /// </summary>
        public static bool VerifyData(byte[] pData, string pSignature)
        {
            if (PublicKeyXml == "" || string.IsNullOrEmpty(pSignature))
            {
                return false;
            }
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(PublicKeyXml);
                    return rsa.VerifyData(pData, CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(pSignature));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

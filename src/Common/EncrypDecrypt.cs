using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace IconFinder.Common
{
    /// <summary>
    /// Decrypts the values of the central config database: Base64 TripleDES (ECB, PKCS7) under the
    /// SecurityKey appSetting.
    /// </summary>
    public static class EncrypDecrypt
    {
        /// <summary>
        /// With useHashing the key is the MD5 hash of the appSetting; text that is not Base64 throws
        /// FormatException.
        /// </summary>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] arrCipher = Convert.FromBase64String(cipherString);
            byte[] arrKey = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["SecurityKey"]);
            if (useHashing)
            {
                using (MD5CryptoServiceProvider objMD5 = new MD5CryptoServiceProvider())
                    arrKey = objMD5.ComputeHash(arrKey);
            }
            using (TripleDESCryptoServiceProvider objTripleDES = new TripleDESCryptoServiceProvider())
            {
                objTripleDES.Key = arrKey;
                objTripleDES.Mode = CipherMode.ECB;
                objTripleDES.Padding = PaddingMode.PKCS7;
                byte[] arrPlain = objTripleDES.CreateDecryptor().TransformFinalBlock(arrCipher, 0, arrCipher.Length);
                return Encoding.UTF8.GetString(arrPlain);
            }
        }
    }
}

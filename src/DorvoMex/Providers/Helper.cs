/*
 * Returns the Base64 text of the SHA-256 digest of the input's UTF-8 bytes, so equal inputs always
 * give the same 44-character string.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Text;

namespace DorvoMex.Providers
{
    public class Helper
    {
        public static string GetHash(string input)
        {
            HashAlgorithm hashAlgorithm = new SHA256CryptoServiceProvider();
            byte[] byteValue = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] byteHash = hashAlgorithm.ComputeHash(byteValue);
            return Convert.ToBase64String(byteHash);
        }
    }
}

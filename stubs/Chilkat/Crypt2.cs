// Stand-in for Chilkat's Crypt2: AES in CBC mode through .NET's own Aes, and BCrypt hashing
// handed on to BCrypt.Net-Next. A key or IV that cannot be decoded leaves the object without one,
// and encryption then fails (null, with LastErrorText).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Chilkat
{
    public class Crypt2
    {
        byte[] key;
        byte[] iv;

        public string CryptAlgorithm { get; set; } = "aes";
        public string CipherMode { get; set; } = "cbc";
        public int KeyLength { get; set; } = 128;
        public int PaddingScheme { get; set; }
        public string EncodingMode { get; set; } = "base64";
        public int BCryptWorkFactor { get; set; } = 10;
        public string LastErrorText { get; private set; } = "";

        public void SetEncodedIV(string ivStr, string encoding)
        {
            iv = TryDecode(ivStr, encoding, "IV");
        }

        public void SetEncodedKey(string keyStr, string encoding)
        {
            key = TryDecode(keyStr, encoding, "key");
        }

        public string EncryptStringENC(string str)
        {
            byte[] res = Run(Encoding.UTF8.GetBytes(str ?? ""), true);
            return res == null ? null : Enc.Encode(res, EncodingMode);
        }

        public string DecryptStringENC(string str)
        {
            byte[] data = TryDecode(str ?? "", EncodingMode, "input");
            byte[] res = data == null ? null : Run(data, false);
            return res == null ? null : Encoding.UTF8.GetString(res);
        }

        public string BCryptHash(string password)
        {
            return BCrypt.Net.BCrypt.HashPassword(password, BCryptWorkFactor);
        }

        public bool BCryptVerify(string password, string bcryptHash)
        {
            try
            {
                return BCrypt.Net.BCrypt.Verify(password, bcryptHash);
            }
            catch (Exception ex)
            {
                LastErrorText = "BCryptVerify: " + ex.Message;
                return false;
            }
        }

        byte[] TryDecode(string text, string encoding, string what)
        {
            try
            {
                return Enc.Decode(text, encoding);
            }
            catch (Exception ex)
            {
                LastErrorText = "cannot decode " + what + ": " + ex.Message;
                return null;
            }
        }

        byte[] Run(byte[] data, bool encrypt)
        {
            // Only AES in CBC mode with PaddingScheme 0 works in this stub. Chilkat's Crypt2 also
            // accepts other algorithms, cipher modes and padding schemes, and this stub rejects
            // all of them, returning null and setting LastErrorText.
            if (!string.Equals(CryptAlgorithm, "aes", StringComparison.OrdinalIgnoreCase))
                return Fail("algorithm not supported: " + CryptAlgorithm);
            if (key == null || key.Length * 8 != KeyLength)
                return Fail("no valid " + KeyLength + "-bit key set");
            if (PaddingScheme != 0)
                return Fail("padding scheme not supported: " + PaddingScheme);
            if (!string.Equals(CipherMode, "cbc", StringComparison.OrdinalIgnoreCase))
                return Fail("cipher mode not supported: " + CipherMode);
            if (iv == null || iv.Length != 16)
                return Fail("no valid 16-byte IV set");
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = key;
                    aes.IV = iv;
                    using (var t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                        return t.TransformFinalBlock(data, 0, data.Length);
                }
            }
            catch (CryptographicException ex)
            {
                return Fail(ex.Message);
            }
        }

        byte[] Fail(string message)
        {
            LastErrorText = message;
            return null;
        }
    }
}

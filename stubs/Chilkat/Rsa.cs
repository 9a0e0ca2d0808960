// Stand-in for Chilkat's Rsa: keys imported from their XML form (<RSAPublicKey> or <RSAKeyValue>
// with base64 Modulus, Exponent and, for a private key, P, Q, DP, DQ, InverseQ, D), strings
// encrypted with the public key and decrypted with the private key through .NET's own RSA
// (PKCS#1 v1.5 padding).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Chilkat
{
    public class Rsa
    {
        RSAParameters? publicKey;
        RSAParameters? privateKey;

        public string Charset { get; set; } = "utf-8";
        public string EncodingMode { get; set; } = "base64";
        public string LastErrorText { get; private set; } = "";

        public bool ImportPublicKey(string keyStr)
        {
            publicKey = Parse(keyStr, false);
            return publicKey != null;
        }

        public bool ImportPrivateKey(string keyStr)
        {
            privateKey = Parse(keyStr, true);
            if (privateKey != null)
                publicKey = new RSAParameters { Modulus = privateKey.Value.Modulus, Exponent = privateKey.Value.Exponent };
            return privateKey != null;
        }

        public string EncryptStringENC(string str, bool bUsePrivateKey)
        {
            // Chilkat's Rsa also encrypts with the private key and decrypts with the public key.
            // This stub refuses both of those directions and returns null with LastErrorText set.
            if (bUsePrivateKey) return Fail("encrypting with the private key is not supported");
            if (publicKey == null) return Fail("no public key imported");
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(publicKey.Value);
                    return Enc.Encode(rsa.Encrypt(TextEncoding().GetBytes(str ?? ""), false), EncodingMode);
                }
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        public string DecryptStringENC(string str, bool bUsePrivateKey)
        {
            if (!bUsePrivateKey) return Fail("decrypting with the public key is not supported");
            if (privateKey == null) return Fail("no private key imported");
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(privateKey.Value);
                    return TextEncoding().GetString(rsa.Decrypt(Enc.Decode(str ?? "", EncodingMode), false));
                }
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        Encoding TextEncoding() => Encoding.GetEncoding(Charset);

        RSAParameters? Parse(string keyStr, bool isPrivate)
        {
            try
            {
                XElement root = XElement.Parse(keyStr);
                Func<string, byte[]> part = name =>
                {
                    XElement e = root.Element(name);
                    if (e == null) throw new FormatException("key has no " + name);
                    return Convert.FromBase64String(e.Value.Trim());
                };
                var p = new RSAParameters { Modulus = part("Modulus"), Exponent = part("Exponent") };
                if (isPrivate)
                {
                    p.P = part("P"); p.Q = part("Q"); p.DP = part("DP"); p.DQ = part("DQ");
                    p.InverseQ = part("InverseQ"); p.D = part("D");
                }
                return p;
            }
            catch (Exception ex)
            {
                LastErrorText = "cannot import key: " + ex.Message;
                return null;
            }
        }

        string Fail(string message)
        {
            LastErrorText = message;
            return null;
        }
    }
}

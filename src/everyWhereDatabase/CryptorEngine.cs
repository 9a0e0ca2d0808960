namespace everyWhereDatabase
{
    /// <summary>
    /// Cipher of the company licence key (read by extraitMatru) and of the map-key file.
    /// It is a licence check and it stays in force: the key it needs is not in the code and none
    /// is made, so it encodes and decodes nothing. Decrypt and Encrypt return "", and the licence
    /// check refuses ("decrypt problem": default device limit, no scheduler name).
    /// </summary>
    public static class CryptorEngine
    {
        public static string Decrypt(string cipherString, bool useHashing)
        {
            return "";
        }

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            return "";
        }
    }
}

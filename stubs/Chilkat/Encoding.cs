// Stand-in for Chilkat's string encodings ("hex", "base64") as Crypt2 and Rsa use them.
using System;
using System.Text;

namespace Chilkat
{
    internal static class Enc
    {
        /// <summary>
        /// Only "hex" and "base64" are handled here, while Chilkat accepts many more encoding
        /// names; any other name throws NotSupportedException in this stub.
        /// </summary>
        public static string Encode(byte[] data, string mode)
        {
            if (IsBase64(mode)) return Convert.ToBase64String(data);
            if (IsHex(mode))
            {
                var sb = new StringBuilder(data.Length * 2);
                foreach (byte b in data) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
            throw new NotSupportedException("encoding not supported: " + mode);
        }

        public static byte[] Decode(string text, string mode)
        {
            if (IsBase64(mode)) return Convert.FromBase64String(text);
            if (IsHex(mode))
            {
                text = text.Trim();
                if (text.Length % 2 != 0) throw new FormatException("odd number of hex digits");
                var data = new byte[text.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
                return data;
            }
            throw new NotSupportedException("encoding not supported: " + mode);
        }

        static bool IsHex(string mode) => string.Equals(mode, "hex", StringComparison.OrdinalIgnoreCase);
        static bool IsBase64(string mode) => string.Equals(mode, "base64", StringComparison.OrdinalIgnoreCase);
    }
}

// Stand-in for Chilkat's Prng: random passwords from .NET's own cryptographic random generator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Chilkat
{
    public class Prng
    {
        const string Lower = "abcdefghijklmnopqrstuvwxyz";
        const string Upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        const string Digits = "0123456789";

        readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        // At least one digit when mustIncludeDigit, one upper- and one lower-case letter when
        // upperAndLowercase, one of mustHaveOneOf when it is not empty; never one of excludeChars.
        public string RandomPassword(int length, bool mustIncludeDigit, bool upperAndLowercase, string mustHaveOneOf, string excludeChars)
        {
            Func<string, string> allowed = set => new string(set.Where(ch => (excludeChars ?? "").IndexOf(ch) < 0).ToArray());
            string lower = allowed(Lower), upper = allowed(Upper), digits = allowed(Digits), special = allowed(mustHaveOneOf ?? "");
            var chars = new List<char>();
            if (mustIncludeDigit) chars.Add(Pick(digits));
            if (upperAndLowercase) { chars.Add(Pick(upper)); chars.Add(Pick(lower)); }
            if (special != "") chars.Add(Pick(special));
            string pool = lower + (upperAndLowercase ? upper : "") + (mustIncludeDigit ? digits : "");
            while (chars.Count < length) chars.Add(Pick(pool));
            for (int i = chars.Count - 1; i > 0; i--)
            {
                int j = Next(i + 1);
                char t = chars[i]; chars[i] = chars[j]; chars[j] = t;
            }
            return new string(chars.ToArray(), 0, Math.Min(length, chars.Count));
        }

        char Pick(string set) => set[Next(set.Length)];

        int Next(int max)
        {
            var b = new byte[4];
            rng.GetBytes(b);
            return (int)(BitConverter.ToUInt32(b, 0) % (uint)max);
        }
    }
}

/*
 * Hashes input with Hash.MD5 and the inherited Encode. Validation re-hashes the input and compares
 * the encoded result with the stored text using ordinal, case-sensitive string Equals, so a null
 * original gives false.
 */
using System;

using OBVITIX.Util;

namespace OBVITIX.Auth
{
    /// <summary>
    /// Summary description for PasswordHashMD5.
    /// </summary>
    public class PasswordHashMD5 : AbstractPasswordHash
    {
        public override string CreateHash(string input)
        {
            return this.Encode(Hash.MD5(input));
        }

        public override bool ValidateHash(string input, string original)
        {
            string encodedInput = this.Encode(Hash.MD5(input));
            return encodedInput.Equals(original);
        }
    }
}

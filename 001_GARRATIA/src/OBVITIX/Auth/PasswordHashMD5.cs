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
            byte[] hashBytes;
            hashBytes = Hash.MD5(input);
            return this.Encode(hashBytes);
        }

        public override bool ValidateHash(string input, string original)
        {
            string s = this.Encode(Hash.MD5(input));
            return s.Equals(original);
        }
    }
}

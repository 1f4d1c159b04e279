/*
 * Treats the hash as the input itself: CreateHash returns its argument unchanged, and ValidateHash
 * compares the two strings with case-sensitive ordinal equality.
 */
using System;

namespace OBVITIX.Auth
{
    public class DefaultPasswordHash : AbstractPasswordHash
    {
        #region IPasswordHash メンバ

        public override string CreateHash(string input)
        {
            return input;
        }

        public override bool ValidateHash(string input, string target)
        {
            return input.Equals(target);
        }

        #endregion
    }
}

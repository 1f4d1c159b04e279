/*
 * Hashes a password by passing it to Hash.SHA1 and encoding the result with Encode. ValidateHash
 * repeats this and compares the encoding with target using case-sensitive ordinal equality, so
 * target must use the same encoding.
 */
using System;
using OBVITIX.Exceptions;
using OBVITIX.Util;

namespace OBVITIX.Auth
{
    public class PasswordHashSHA : AbstractPasswordHash
    {

        public override string CreateHash(string input)
        {
            byte[] result =  Hash.SHA1(input);
            return Encode(result);
        }

        public override bool ValidateHash(string input, string target)
        {
            string encodedInput = Encode(Hash.SHA1(input));
            return encodedInput.Equals(target);
        }
    }

}

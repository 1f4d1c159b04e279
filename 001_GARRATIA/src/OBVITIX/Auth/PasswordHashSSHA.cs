/*
 * Salted SHA-1 password hashing: the stored value is the encoded bytes of SHA-1(UTF-8 input +
 * salt) followed by the salt itself, so the salt can be read back when checking.
 */
using System;
using OBVITIX.Util;

namespace OBVITIX.Auth
{
    public class PasswordHashSSHA : AbstractPasswordHash
    {
        public PasswordHashSSHA() { }

        public override string CreateHash(string input)
        {
            byte[] salt = Hash.GenerateRandom(saltLength);
            byte[] inputBytes = ByteArrayUtil.FromString(input);
            byte[] hash = Hash.SHA1(Util.Util.ConcatByteArray(inputBytes, salt));
            return Encode(Util.Util.ConcatByteArray(hash, salt));
        }
        public override bool ValidateHash(string input, string target)
        {
            byte[] targetBytes = this.Decode(target);
            // The salt is the last saltLength bytes; e.g. with saltLength 4, 24 decoded bytes
            // split into a 20-byte hash and bytes 20 to 23 as the salt.
            byte[] saltBytes  = ByteArrayUtil.Slice(targetBytes, targetBytes.Length - saltLength, saltLength);
            byte[] inputBytes = ByteArrayUtil.FromString(input);
            byte[] hash = Hash.SHA1(Util.Util.ConcatByteArray(inputBytes, saltBytes));
            byte[] storedHash = ByteArrayUtil.Slice(targetBytes, 0, targetBytes.Length - saltLength);
            return ByteArrayUtil.Equals(hash, storedHash);
        }
    }

}

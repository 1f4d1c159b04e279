/*
 * Verifies AbstractPasswordHash for plain and salted MD5 and SHA methods, in each output encoding,
 * plus the unnamed method. It checks that each hash accepts its own password and rejects a changed
 * one, that salted methods give a different hash each time, and that a method-only lookup takes
 * encoding and salt length from configuration. Fixed digests for non-ASCII text tie Hash and Util
 * to UTF-8 input bytes.
 */
using OBVITIX.Auth;
using OBVITIX.Util;
using Xunit;

namespace Tests.Core
{
    public class HashTest
    {
        [Theory]
        [InlineData("MD5", "BASE64")] [InlineData("MD5", "HEX")] [InlineData("MD5", "PLAIN")]
        [InlineData("SHA", "BASE64")] [InlineData("SHA", "HEX")] [InlineData("SHA", "PLAIN")]
        [InlineData("SMD5", "BASE64")] [InlineData("SMD5", "HEX")] [InlineData("SMD5", "PLAIN")]
        [InlineData("SSHA", "BASE64")] [InlineData("SSHA", "HEX")] [InlineData("SSHA", "PLAIN")]
        [InlineData("", "BASE64")] [InlineData("", "HEX")] [InlineData("", "PLAIN")]
        public void HashAcceptsTheRightPasswordOnly(string method, string encoding)
        {
            // salt length 8 here, 4 in the authenticate section
            AbstractPasswordHash h = AbstractPasswordHash.GetInstance(method, encoding, 8);
            foreach (string pw in new[] { "secret123", "パスワード" })
            {
                string hash = h.CreateHash(pw);
                Assert.NotEqual("", hash);
                Assert.True(h.ValidateHash(pw, hash));
                Assert.False(h.ValidateHash(pw + "x", hash));
                // Only the four-letter methods, SMD5 and SSHA, are salted, so two hashes of the
                // same password must differ.
                if (method.Length == 4) Assert.NotEqual(hash, h.CreateHash(pw));
            }
        }

        [Fact]
        public void MethodOnlyTakesEncodingAndSaltFromConfig()
        {
            Assert.Equal("9098b617171e5464c43a69093fed6963", AbstractPasswordHash.GetInstance("MD5").CreateHash("abc"));
            // A salt length of 0 makes the output fixed, so it can be compared with a constant.
            Assert.Equal("qZs+LnfWnPs2YfGwvWKTgQeC5O4=", AbstractPasswordHash.GetInstance("SHA", "BASE64", 0).CreateHash("abc"));
            AbstractPasswordHash s = AbstractPasswordHash.GetInstance("SSHA");
            string hash = s.CreateHash("abc");
            // A 20-byte SHA-1 digest plus the 4-byte configured salt, hex-encoded at two
            // characters per byte, gives 48 characters.
            Assert.Equal((20 + 4) * 2, hash.Length);
            Assert.True(s.ValidateHash("abc", hash));
            Assert.False(s.ValidateHash("abd", hash));
        }

        [Fact]
        public void NonAsciiPasswordMatchesTheHashOfSlappasswd()
        {
            // slappasswd -h '{MD5}' -s 'Müller-パス'
            AbstractPasswordHash h = AbstractPasswordHash.GetInstance("MD5", "BASE64", 0);
            // The stored hash was made outside this code, so a match shows the password is hashed
            // from its UTF-8 bytes.
            Assert.True(h.ValidateHash("Müller-パス", "YU+XcPphhb6yzuOek0M2kA=="));
            Assert.False(h.ValidateHash("Mäller-ワド", "YU+XcPphhb6yzuOek0M2kA=="));
        }

        [Fact]
        public void MD5StringHashesTheUtf8Text()
        {
            // printf 'Müller-パス' | md5sum
            Assert.Equal("614f9770fa6185beb2cee39e93433690", Hash.MD5String("Müller-パス"));
            Assert.Equal("7a156d86e993ae006809d2b66e586ef7", Hash.MD5String("Mäller-ワド"));
            // Util's hex digests (Crypt's keys) too; printf ... | sha1sum
            Assert.Equal("614f9770fa6185beb2cee39e93433690", Util.MD5("Müller-パス"));
            Assert.Equal("d2838a759133ded0a0601f2a13e6ea6cbbc66a3e", Util.SHA1("Müller-パス"));
            Assert.Equal("6baf442300a49731d9cae8ec7ea805931aa9b59d", Util.SHA1("Mäller-ワド"));
        }
    }
}

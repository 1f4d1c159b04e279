/*
 * Round-trips an ASCII string and a non-ASCII string with quotes through Crypt's keyed,
 * default-key and Ex variants, then checks how a wrong key and empty input come back.
 */
using OBVITIX.Util;
using Xunit;

namespace Tests.Core
{
    public class CryptTest
    {
        [Fact]
        public void EncryptedStringsDecryptBack()
        {
            Crypt c = new Crypt();
            foreach (string s in new[] { "password123", "東京都千代田区 1-1 \"x\"" })
            {
                string e = c.EncryptString(s, "my secret key");
                // The ciphertext must differ from the input, so a method that returned its
                // argument would fail here.
                Assert.NotEqual(s, e);
                Assert.Equal(s, c.DecryptString(e, "my secret key"));
                // With no key argument on either side, the instance's default key must serve both
                // directions.
                Assert.Equal(s, c.DecryptString(c.EncryptString(s)));
                Assert.Equal(s, c.DecryptStringEx(c.EncryptStringEx(s, "user01"), "user01"));
            }
        }

        [Fact]
        public void WrongKeyGivesError()
        {
            Crypt c = new Crypt();
            // A mismatched key does not throw: DecryptString returns the literal "error", so
            // callers must compare against that string.
            Assert.Equal("error", c.DecryptString(c.EncryptString("password123", "right"), "wrong"));
            // Empty input yields empty output rather than "error".
            Assert.Equal("", c.DecryptString("", "right"));
        }
    }
}

/*
 * Computes MD5 and SHA-1 digests of UTF-8 encoded strings or of raw bytes, returned as byte arrays
 * or lowercase hex strings. It also fills byte arrays from the platform's cryptographic random
 * generator. Every call creates its own provider object, and no state is kept between calls.
 */
using System.Security.Cryptography;
using System.Text;

namespace OBVITIX.Util
{
    /// <summary>
    /// ハッシュ値取得ヘルパです。
    /// 
    /// 説明:
    /// 各種ハッシュを取得するヘルパです。
    /// </summary>
    public class Hash
    {
        /// <summary>
        /// 指定された文字列のMD5ハッシュ値を返す。
        /// </summary>
        /// <param name="s">ハッシュを取りたい文字列。</param>
        /// <returns>ハッシュ。</returns>
        public static string MD5String(string s)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            // UTF-8 is fixed, so the same text gives the same digest whatever the system code page
            // is; a null string throws from GetBytes.
            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(s));

            StringBuilder sb = new StringBuilder();

            foreach (byte b in bytes)
            {
                // The x2 format writes each byte as two lowercase hex digits with a leading zero
                // (10 becomes 0a), so the 16-byte MD5 digest yields 32 characters.
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 指定された文字列のMD5ハッシュ値を返す。
        /// </summary>
        /// <param name="s">ハッシュを取りたい文字列。</param>
        /// <returns>ハッシュ。</returns>
        public static byte[] MD5(string s)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(s));

            return bytes;
        }

        /// <summary>
        /// 指定されたバイト配列のMD5ハッシュ値を返す。
        /// </summary>
        /// <param name="input">ハッシュを取りたいバイト列。</param>
        /// <returns>ハッシュ。</returns>
        public static byte[] MD5(byte[] input)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            // Hashes the bytes exactly as given, so MD5(s) equals MD5(Encoding.UTF8.GetBytes(s)).
            byte[] bytes = md5.ComputeHash(input);

            return bytes;
        }

        /// <summary>
        /// 指定された文字列のSHA1ハッシュ値を返す。
        /// </summary>
        /// <param name="s">ハッシュを取りたい文字列。</param>
        /// <returns>ハッシュ。</returns>
        public static string SHA1String(string s)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            byte[] bytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(s));

            StringBuilder sb = new StringBuilder();

            foreach (byte b in bytes)
            {
                // The 20 digest bytes always give 40 characters.
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 指定された文字列のSHA1ハッシュ値を返す。
        /// </summary>
        /// <param name="s">ハッシュを取りたい文字列。</param>
        /// <returns>ハッシュ。</returns>
        public static byte[] SHA1(string s)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            byte[] bytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(s));

            return bytes;
        }

        /// <summary>
        /// 指定されたバイト配列のSHA1ハッシュ値を返す。
        /// </summary>
        /// <param name="input">ハッシュを取りたいバイト列。</param>
        /// <returns>ハッシュ。</returns>
        public static byte[] SHA1(byte[] input)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            byte[] bytes = sha1.ComputeHash(input);

            return bytes;
        }

        /// <summary>
        /// 指定された長さのランダムなバイト配列を生成する。
        /// 暗号学的にセキュアな乱数生成アルゴリズムを使用するので安価な計算機では時間がかかるとともに、
        /// 大量に乱数を生成するのには向かないので、PRNGのシード生成等に使われることを想定している。
        /// </summary>
        /// <param name="length">生成するバイト配列の長さ</param>
        /// <returns>ランダムなバイト配列</returns>
        public static byte[] GenerateRandom(int length)
        {
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            // A length of 0 yields an empty array; a negative length throws OverflowException when
            // the array is created.
            byte[] bytes = new byte[length];
            // GetBytes fills every element of the array.
            random.GetBytes(bytes);
            return bytes;
        }
    }
}

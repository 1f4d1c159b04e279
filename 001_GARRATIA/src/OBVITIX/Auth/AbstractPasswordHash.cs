/*
 * Chooses a password-hash implementation by method name and converts hash bytes to and from text.
 * The base constructor reads the encoding and salt length from the "authenticate" configuration
 * section, so every subclass created by GetInstance starts with those settings. The three-argument
 * GetInstance then overwrites both fields after construction. Subclasses supply CreateHash and
 * ValidateHash and can use Encode and Decode, which switch on the same encoding field, so a string
 * made by Encode reads back through Decode only while that field is unchanged.
 */
using System;
using System.Security.Cryptography;

using OBVITIX.Util;

namespace OBVITIX.Auth
{
    /// <summary>パスワードハッシュ用基本クラス。各アルゴリズムは本クラスを継承して作る。</summary>
    public abstract class AbstractPasswordHash
    {
        /// <summary>認証設定セクション</summary>
        protected AuthConfigSection config;

        /// <summary>暗号化エンコード方式</summary>
        protected string encoding;

        /// <summary>ソルトレングス</summary>
        protected int saltLength;

        /// <summary>文字列からパスワードハッシュを作成する、派生クラスでオーバーライドすること</summary>
        /// <param name="input">任意の文字列</param>
        /// <returns>文字列</returns>
        public abstract string CreateHash(string input);

        /// <summary>文字列とパスワードハッシュが一致してるかチェックする</summary>
        /// <param name="input">任意の文字列</param>
        /// <param name="target">チェック対象のパスワードハッシュ</param>
        /// <returns>一致するケースはTRUE</returns>
        public abstract bool ValidateHash(string input, string target);

        /// <summary>コンストラクタ。認証設定セクションを読み込む</summary>
        public AbstractPasswordHash()
        {
            // Runs for every subclass instance, including those made by GetInstance. If the
            // section is missing or is not an AuthConfigSection, construction throws.
            config = (AuthConfigSection)OBVITIX.Config.ConfigFactory.GetConfig().GetSection("authenticate");
            encoding = config.Encode;
            saltLength = config.SaltLength;
        }

        /// <summary>指定したアルゴリズムからパスワードハッシュ派生クラスのインスタンスを返す</summary>
        public static AbstractPasswordHash GetInstance(string method, string encoding, int saltLength)
        {
            // The constructor has already loaded the configuration values, and they are replaced
            // here, so the arguments override the config file for this instance only.
            AbstractPasswordHash ret = GetInstance(method);
            ret.encoding = encoding;
            ret.saltLength = saltLength;
            return ret;
        }

        /// <summary>指定したアルゴリズムからパスワードハッシュ派生クラスのインスタンスを返す</summary>
        public static AbstractPasswordHash GetInstance(string method)
        {
            // Matching is exact and case-sensitive: "md5", null or any other unrecognised name
            // falls through to DefaultPasswordHash.
            if (method == "MD5")
            {
                return new PasswordHashMD5();
            }
            else if (method == "SHA")
            {
                return new PasswordHashSHA();
            }
            else if (method == "SMD5")
            {
                return new PasswordHashSMD5();
            }
            else if (method == "SSHA")
            {
                return new PasswordHashSSHA();
            }
            else
            {
                //認識されない場合はデフォルト実装
                return new DefaultPasswordHash();
            }
        }

        /// <summary>パスワードハッシュが生成されるバイトを指定のエンコードに基づき文字列に変換する</summary>
        /// <param name="bytes">生成済みのハッシュ</param>
        /// <returns></returns>
        public string Encode(byte[] bytes)
        {
            // The encoding is compared case-sensitively against BASE64, HEX and PLAIN.
            if (encoding=="BASE64")
            {
                return System.Convert.ToBase64String(bytes);
            }
            else if (encoding=="HEX")
            {
                return StringUtil.BytesToHexString(bytes);
            }
            else if (encoding=="PLAIN")
            {
                return StringUtil.BytesToString(bytes);
            }
            // Any other encoding value, including null, yields an empty string rather than an
            // exception.
            return "";
        }

        /// <summary>パスワードハッシュ文字列をエンコードに基づきバイトに変換する</summary>
        /// <param name="s">パスワードハッシュ文字列</param>
        /// <returns></returns>
        public byte[] Decode(string s)
        {
            if (encoding=="BASE64")
            {
                return System.Convert.FromBase64String(s);
            }
            else if (encoding=="HEX")
            {
                return StringUtil.HexStringToBytes(s);
            }
            else if (encoding=="PLAIN")
            {
                return StringUtil.StringToBytes(s);
            }
            // Mirror of Encode: an unrecognised encoding yields an empty array.
            return new byte[0];
        }
    }
}

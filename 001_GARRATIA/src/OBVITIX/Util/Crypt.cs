/*
 * Encrypts and decrypts strings with DES and returns Base64 text. The passphrase is UTF-8 encoded
 * and folded to the 8-byte DES size, and the same bytes serve as both key and IV, so decryption
 * must use the same passphrase as encryption. The Ex overloads first derive the passphrase by
 * hashing publicKey with Util.MD5, appending a secret and hashing again. Overloads without a
 * secret argument use the built-in one.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;  

using OBVITIX.ErrorHandler;
using OBVITIX.Log;

namespace OBVITIX.Util
{
    /// <summary>
    /// 暗号化機能
    /// </summary>
    public class Crypt 
    {
        protected static Logger log = LoggerFactory.GetLogger("OBVITIX.debug", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName);

        //キーは、公開秘密鍵の鍵となるもの。フレームワークなど毎回のビルドしない公開モジュール可に存在する前提
        private static string _Key = "YOUR_ENCRYPTION_KEY";

        /// <summary>
        /// result = MD5(MD5(publicKey) + Key)
        /// </summary>
        public string EncryptStringEx(string original, string publicKey)
        {
            // Changing only the publicKey changes the derived passphrase, so decrypting needs the
            // same publicKey and secret that were used to encrypt.
            return EncryptString(original, Util.MD5(Util.MD5(publicKey) + _Key));
        }

        public string EncryptStringEx(string original, string publicKey, string privateKey)
        {
            return EncryptString(original, Util.MD5(Util.MD5(publicKey) + privateKey));
        }

        /// <summary>
        /// result = MD5(MD5(publicKey) + _Key)
        /// </summary>
        public string DecryptStringEx(string original, string publicKey)
        {
            return DecryptString(original, Util.MD5(Util.MD5(publicKey) + _Key));
        }

        public string DecryptStringEx(string original, string publicKey, string privateKey)
        {
            return DecryptString(original, Util.MD5(Util.MD5(publicKey) + privateKey));
        }

        public string EncryptString(string str)
        {
            // Uses the built-in secret directly as the passphrase, without hashing.
            return EncryptString(str, _Key);
        }

        public string DecryptString(string str)
        {
            return DecryptString(str, _Key);
        }

        /// <summary> 
        /// DESによる文字列の暗号化 
        /// </summary> 
        /// <param name="str">元文字列</param> 
        /// <param name="key">パスフレーズ</param> 
        /// <returns>暗号化文字列(BASE64)</returns> 
        public string EncryptString(string str, string key)
        {
            // 文字列をバイト型配列に変換する 
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);

            // DESCryptoServiceProviderオブジェクトの作成 
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            //秘密鍵を取得、長さ調整 
            byte[] bytesKeyIV = System.Text.Encoding.UTF8.GetBytes(key);
            // Key and IV come from the same bytes; DES uses 8 bytes for each, so both end up
            // identical. A null str has already thrown from GetBytes, since this method catches
            // nothing.
            des.Key = ResizeBytesArray(bytesKeyIV, des.Key.Length);
            des.IV = ResizeBytesArray(bytesKeyIV, des.IV.Length);

            // 暗号化する 
            using (MemoryStream ms = new MemoryStream())
            {
                ICryptoTransform encryptor = des.CreateEncryptor();
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    //書き込む 
                    cs.Write(strBytes, 0, strBytes.Length);
                    // Writes the final padded block into ms; without this call the last block
                    // would be missing from ToArray.
                    cs.FlushFinalBlock();

                    //暗号化されたデータを取得 
                    byte[] encrypted = ms.ToArray();

                    //Base64で文字列に変更して結果を返す 
                    return Convert.ToBase64String(encrypted);
                }
            }
        }

        /// <summary> 
        /// DESによる文字列の復号化 
        /// </summary> 
        /// <param name="str">暗号化文字(BASE64)</param> 
        /// <param name="key">パスフレーズ</param> 
        /// <returns>復号文字列</returns> 
        public string DecryptString(string str, string key)
        {
            // パラメータのチェック
            if (string.IsNullOrEmpty(str))
            {
                // Null or empty input decrypts to an empty string without touching DES.
                return string.Empty;
            }

            string result = string.Empty;
            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamReader sr = null;

            // Bad Base64, a wrong passphrase or corrupt data all land in the catch below.
            try
            {
                //DESCryptoServiceProviderオブジェクトの作成 
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                //秘密鍵を取得、長さ調整 
                byte[] bytesKeyIV = System.Text.Encoding.UTF8.GetBytes(key);
                des.Key = ResizeBytesArray(bytesKeyIV, des.Key.Length);
                des.IV = ResizeBytesArray(bytesKeyIV, des.IV.Length);

                //Base64で文字列をbyte型配列に変更する 
                byte[] bytesStr = Convert.FromBase64String(str);

                //復号する 
                using (ms = new MemoryStream(bytesStr))
                {
                    //復号オブジェクト 
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    // The reader decodes UTF-8, matching the encoding used when encrypting.
                    using (cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    using (sr = new StreamReader(cs, System.Text.Encoding.UTF8))
                    {
                        //結果を取得 
                        result = sr.ReadToEnd();
                    }
                }
            }
            catch (System.Exception e)
            {
                ErrorMessageBuilder emb = ErrorMessageBuilderFactory.GetInstance(e);
                emb.WriteLog();

                // The failure is logged, and the literal "error" is returned in place of the text.
                result = "error";
            }

            return result;
        }

        /// <summary> 
        /// byte配列のサイズ調整を行う 
        /// 大きい場合は、オーバフローする値をXORで掛け合わせ 
        /// 小さい場合は、ゼロ詰めを行う 
        /// </summary> 
        /// <param name="bytes">サイズ調整を行うbyte配列</param> 
        /// <param name="newSize">新しいサイズ</param> 
        /// <returns>サイズ調整後のbyte配列</returns> 
        private byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            // Example with 10 input bytes and newSize 8: bytes 0 to 7 fill positions 0 to 7, then
            // bytes 8 and 9 are XORed into positions 0 and 1. With 5 input bytes, positions 5 to 7
            // stay zero.
            byte[] newBytes = new Byte[newSize];

            // Input of exactly newSize is copied unchanged by the else branch.
            if (bytes.Length > newSize)
            {
                int j = 0;

                // キーのサイズが大きすぎる時、オーバフローする分XORで掛け合わせる 
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[j++] ^= bytes[i];
                    //値を詰め直す 
                    if (j >= newBytes.Length)
                    {
                        j = 0;
                    }
                }
            }
            else
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }

            return newBytes;
        }

    }
}

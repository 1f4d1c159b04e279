/*
 * Connects the serializer framework to JSONSerializer: it writes the whole JSON text of an object
 * to a TextWriter and reads the whole text of a TextReader back into an object of the given type.
 */
using System;
using System.IO;
using log4net;
using OBVITIX.Util;

namespace OBVITIX.Serializer.Drivers
{
    /// <summary>
    /// Jsonドライバ
    /// </summary>
    public class JSONSerializeDriver : SerializeDriver
    {
        #region メソッド

        /// <summary>
        /// Serializeの実処理
        /// </summary>
        /// <param name="t">型情報</param>
        /// <param name="writer">テキストライタ</param>
        /// <param name="o">オブジェクトインスタンス</param>
        internal override void Serialize(Type t, TextWriter writer, Object o)
        {
            // A new JSONSerializer is built for the given type on each call, so no state carries
            // over between calls.
            JSONSerializer s = new JSONSerializer(t);
            writer.Write(s.Serialize(o));
        }

        /// <summary>
        /// Deserializeの実処理
        /// </summary>
        /// <param name="t">型情報</param>
        /// <param name="reader">テキストリーダー</param>
        /// <returns>オブジェクトインスタンス</returns>
        internal override Object Deserialize(Type t, TextReader reader)
        {
            JSONSerializer s = new JSONSerializer(t);
            // Everything left in the reader is taken as the JSON body before parsing begins.
            string body = reader.ReadToEnd();
            return s.Deserialize(body);
        }
        #endregion

        #region コンストラクタ

        public JSONSerializeDriver()
            : base()
        {
        }

        #endregion
    }
}

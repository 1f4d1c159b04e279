using System;
using System.IO;

namespace OBVITIX.Serializer.Drivers
{
    /// <summary>
    /// シリアライザドライバ
    /// </summary>
    public abstract class SerializeDriver
    {

        /// <summary>
        /// Serializeの実処理
        /// </summary>
        /// <param name="t">型情報</param>
        /// <param name="writer">テキストライタ</param>
        /// <param name="o">オブジェクトインスタンス</param>
        internal abstract void Serialize(System.Type t, TextWriter writer, Object o);

        /// <summary>
        /// Deserializeの実処理
        /// </summary>
        /// <param name="t">型情報</param>
        /// <param name="reader">テキストリーダー</param>
        /// <returns>オブジェクトインスタンス</returns>
        internal abstract Object Deserialize(System.Type t, TextReader reader);

        #region コンストラクタ

        /// <summary>
        /// Only subclasses can call this. Because the abstract members are internal, only types in
        /// this assembly can implement them.
        /// </summary>
        protected SerializeDriver()
        {
        }

        #endregion
    }
}

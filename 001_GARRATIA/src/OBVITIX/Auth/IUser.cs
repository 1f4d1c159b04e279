using System.Xml.Serialization;

using OBVITIX.Models;

namespace OBVITIX.Auth
{
    /// <summary>
    /// ユーザインターフェース
    /// </summary>
    public interface IUser : ITypedSerializable
    {
        /// <summary>
        /// ユーザIDを取得設定する
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// ユーザ名を取得設定する
        /// </summary>
        string Name { get; set; }
    }
}

using System.Data;

namespace OBVITIX.Models
{
    /// <summary>
    /// New is implicitly 1 after None. Modified is 2 and Deleted is 32, so each non-None status
    /// sits on its own bit.
    /// </summary>
    public enum EntityStatus
    {
        None,
        New,
        Modified = 2,
        Deleted = 0x20
    }

    /// <summary>
    /// 編集可能なエンティティのインタフェース。
    /// </summary>
    public interface IEditable
    {
        /// <summary>
        /// 新規レコードかどうかを取得設定する
        /// </summary>
        bool IsNew { get; set; }

        /// <summary>
        /// 更新されたレコードかどうかを取得設定する
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// Deletion is a separate bool beside IsNew and IsModified, so a record can report more
        /// than one state at once.
        /// </summary>
        bool IsDeleted { get; set; }
    }

    /// <summary>
    /// エンティティのインタフェース。
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// 指定された要素の値を設定する
        /// </summary>
        /// <param name="name">要素名</param>
        /// <param name="value">設定する値</param>
        void SetValue(string name, object value);

        /// <summary>
        /// 指定された要素の値を返す
        /// </summary>
        /// <param name="name">要素名</param>
        /// <returns>要素の値</returns>
        object GetValue(string name);

        /// <summary>
        /// DataRowの値をエンティティに展開する
        /// </summary>
        /// <param name="row">読み込むレコード</param>
        /// <param name="alias">列名の別名</param>
        void Map(DataRow row, string alias);

        /// <summary>
        /// DataRowの値をエンティティに展開する
        /// </summary>
        /// <param name="row">読み込むレコード</param>
        void Map(DataRow row);

        /// <summary>
        /// IDataReaderの値をエンティティに展開する
        /// </summary>
        /// <param name="reader">読み込むレコード</param>
        /// <param name="alias">列名の別名</param>
        void Map(IDataReader reader, string alias);

        /// <summary>
        /// IDataReaderの値をエンティティに展開する
        /// </summary>
        /// <param name="reader">読み込むレコード</param>
        void Map(IDataReader reader);

        /// <summary>
        /// 新規レコードかどうかを取得設定する
        /// </summary>
        bool IsNew { get; set; }

        /// <summary>
        /// 更新されたレコードかどうかを取得設定する
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// IEntity declares the same three edit flags itself instead of inheriting IEditable, so
        /// keep the two interfaces in step.
        /// </summary>
        bool IsDeleted { get; set; }
    }
}

/*
 * Base for data-bound entities that fill themselves from ADO.NET rows and readers and carry new,
 * modified and deleted flags. Each Map overload walks the columns, turns every column name into a
 * field name with GetFieldName, and hands the raw value to the subclass's SetValue, which decides
 * what to keep. Column names of the form alias__column let joined queries carry same-named
 * columns; BuildColumnName produces that form and GetFieldName strips it. Two type-name properties
 * expose the runtime type as XML attributes.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace OBVITIX.Models
{
    /// <summary>
    /// エンティティ抽象クラス
    /// </summary>
    public abstract class Entity : IEntity,ITypedSerializable
    {
        /// <summary>新規フラグ</summary>
        private bool isNew;

        /// <summary>修正フラグ</summary>
        private bool isModified;

        /// <summary>削除フラグ</summary>
        private bool isDeleted;

       /// <summary>
       /// コンストラクタ
       /// </summary>
        public Entity()
        {
            // A new instance counts as new and unchanged; the Map methods here do not change these
            // flags.
            isNew = true;
            isModified = false;
            isDeleted = false;
        }

        /// <summary>
        /// 指定のデータ値を設定する
        /// </summary>
        /// <remarks>
        /// 派生クラスで実装してください
        /// </remarks>
        /// <param name="name">データを設定するデータ名</param>
        /// <param name="value">設定するデータ値</param>
        public abstract void SetValue(string name, object value);

		/// <summary>指定のデータ名に対応する値を返す</summary>
		/// <param name="name">データを設定するデータ名</param>
		/// <returns>指定したデータ名に対応するデータ値</returns>
        public abstract object GetValue(string name);

		/// <summary>オブジェクトのデータ名を返す</summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "__type")]
         public virtual string TypeName
        {
            get
            {
                Type type = GetType();
                // FullName is followed by the assembly-qualified name, which itself begins with
                // FullName, e.g. "Ns.Order,Ns.Order, Lib, Version=..., ...".
                return type.FullName + "," + type.AssemblyQualifiedName;
            }
            // Assignments are discarded, so reading the __type attribute back has no effect; the
            // getter always recomputes the name from the runtime type.
            set
            { 
            }
        }

        /// <summary>レコード内の値をオブジェクトにセットする</summary>
        /// <param name="row">レコードベクターの値のセットされたＤａｔａRow</param>
        public virtual void Map(DataRow row)
        {
            // An empty alias selects the automatic prefix-stripping rule in GetFieldName.
            Map(row, "");
        }

		/// <summary>レコード内の値をオブジェクトにセットする（Alias指定）</summary>
		/// <param name="row">対象のDatarow</param>
		/// <param name="alias">Alias文字列</param>
        public virtual void Map(DataRow row, string alias)
        {
            DataColumnCollection cols = row.Table.Columns;
            //一致する列名の値をセットする
            //値はそのまま渡してかまわない
            for (int i = 0; i < cols.Count; i++)
            {
                // SetValue is called for every column, so it receives DBNull values and names it
                // may not know.
                SetValue(GetFieldName(cols[i].ColumnName, alias), row[i]);
            }
        }
		/// <summary>レコードの値をオブジェクトへセット</summary>
		/// <param name="reader">データリーダー</param>
        public virtual void Map(System.Data.IDataReader reader)
        {
            //一致する列名の値をセットする
            //値はそのまま渡してかまわない
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Same column walk for a reader positioned on a row; GetValue reads the current
                // record.
                SetValue(GetFieldName(reader.GetName(i),""), reader.GetValue(i));
            }
        }
		/// <summary>レコードの値をオブジェクトへセットする（Alias指定）</summary>
		/// <param name="reader">対象のRecordSet</param>
		/// <param name="alias">Alias文字列</param>
        [Obsolete]
        public virtual void Map(System.Data.IDataReader reader, string alias)
        {
            //一致する列名の値をセットする
            //値はそのまま渡してかまわない
            for (int i = 0; i < reader.FieldCount; i++)
            {
                SetValue(GetFieldName(reader.GetName(i), alias), reader.GetValue(i));
            }
        }
		/// <summary>
		/// カラム名からフィールド名を得る
		/// </summary>
		/// <remarks>
		/// たんにカラム名をセットしているだけだと、
		/// 結合したテーブルで重複しているカラムを区別できなくなるので
		/// 重複している文字列が含まれていれば消去する
		/// （または指定した文字列で置き換える）
		/// </remarks>
		/// <param name="columnName">カラム名（アンダースコア２つでAliasを含む）</param>
		/// <param name="alias">追加のAlias文字列</param>
		/// <returns>文字列</returns>
		protected string GetFieldName(string columnName, string alias)
		{
			// With no alias, everything up to the first "__" is dropped: "o__id" becomes "id" and
			// "a__b__c" becomes "b__c". A "__" at position 0 does not count, so "__x" is returned
			// whole.
			if (alias == "")
			{
				int p = columnName.IndexOf("__");
				if (p > 0)
				{
					//複数のテーブルから同名の列が指定された場合
					return columnName.Substring(p + 2);
				}
				else
					return columnName;
			}
			else
			{
				// With an alias, every occurrence of the alias followed by "__" is removed
				// wherever it appears: alias "o" turns "o__id" into "id" and leaves "c__id"
				// unchanged.
				return columnName.Replace(alias + "__", "");
			}
		}

		/// <summary>
		/// alias+"__"+columnNameの形式の文字列を得る
		/// </summary>
		/// <param name="alias">対象の文字列１</param>
		/// <param name="columnName">対象の文字列２</param>
		/// <returns>文字列</returns>
		protected string BuildColumnName(string alias, string columnName)
		{
			// Inverse of the alias branch of GetFieldName: ("o", "id") gives "o__id", and an empty
			// alias leaves the name alone.
			if (alias == "")
				return columnName;
			else
				return alias + "__" + columnName;
		}

		/// <summary>DataRowにカラムが含まれているかを調べる</summary>
		/// <returns>含まれていればTRUE</returns>
		protected bool ColumnExists(DataRow row, string colName)
		{
			// 大文字と小文字の区別は無い
			return row.Table.Columns.Contains(colName);
		}

		/// <summary>オブジェクトが新規なのかを調べる</summary>
		/// <returns>TRUEなら新規、FALSEなら既存</returns>
        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }

		/// <summary>削除、新規を除く修正を行ったかを調べる</summary>
		/// <returns>TRUEなら修正された、FALSEなら修正されていない</returns>
		public bool IsModified
        {
            get { return isModified; }
            set { isModified = value; }
        }
		/// <summary>オブジェクトが削除済なのかを調べる</summary>
		/// <returns>TRUEなら削除されてた、FALSEなら存在する(物理削除してない限りＦａｌｓｅ）</returns>
		public bool IsDeleted
        {
            get { return isDeleted; }
            set { isDeleted = value; }
        }

		/// <summary>オブジェクト自身を示すフィールド</summary>
		/// <returns>名前</returns>
		[System.Xml.Serialization.XmlAttribute]
        public virtual string __TypeName
        {
            get {
                Type type=GetType();
                // Unlike TypeName, this uses only the simple assembly name, e.g. "Ns.Order,Lib";
                // the setter likewise discards assignments.
                string typeString = type.FullName+","+type.Assembly.GetName().Name;
                return typeString; }
            set
            {
            }
        }

        /// <summary>キー値である主キーが同じかを判定</summary>
        /// <remarks>
        /// 主に外部テーブルとの結合状態で、FALSEを返す場合
        /// もと相手のオブジェクトをリストに保存しておいて
        /// そのパラメータとして使用する
        /// </remarks>
        /// <returns>TRUEなら同じ、ＦＡＬＳＥなら異なる</returns>
        public virtual bool keyEquals(Entity target)
        {
            // The base answer is always false, so two entities are never key-equal unless a
            // subclass overrides this.
            return false;
        }

		/// <summary>
		/// オブジェクトが空かを調べる
		/// </summary>
		/// <remarks>
		/// （オブジェクトが完全に初期状態であれば空と判定する）
		/// </remarks>
		/// <returns>TRUEなら空、ＦＡＬＳＥなら何らかの値が入っている</returns>
        public virtual bool isEmpty()
        {
            // The base answer is always false; a subclass overrides this to report an untouched
            // object.
            return false;
        }
    }
}

// ------------------------------------------------------------------
// Name        : AuthAutoLoginTableProperty
// Namespace   : OBVITIX.Web.Auth.Model
// Description : This is AuthAutoLoginTableProperty class.
//              
// Create Date : 2012-05-29 22:25:51
//
// ------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using OBVITIX.Database;
using OBVITIX.FieldProperties;
using System.Collections;
using OBVITIX.Models;

namespace OBVITIX.Web.Auth.Model {
	/// <summary>
	/// プロパティクラスです。<br />
	/// </summary>
	[Serializable]
	public class AuthAutoLoginTableProperty : EntityProperty  {

		#region フィールド定義


		/// <summary>
		/// 自動ログインIDカラムを取得します。
		/// </summary>
		/// <returns>自動ログインIDカラムList&lt;FieldProperty&gt;。</returns>
		public FieldProperty LoginId;


		/// <summary>
		/// ランダムキーカラムを取得します。
		/// </summary>
		/// <returns>ランダムキーカラムString。</returns>
		public FieldProperty RandomKey;


		/// <summary>
		/// ID識別種値カラムを取得します。
		/// </summary>
		/// <returns>ID識別種値カラムString。</returns>
		public FieldProperty IdentityDataType;


		/// <summary>
		/// ユーザー情報カラムを取得します。
		/// </summary>
		/// <returns>ユーザー情報カラムString。</returns>
		public FieldProperty IdentityData;


		/// <summary>
		/// 失効日カラムを取得します。
		/// </summary>
		/// <returns>失効日カラムDateTime?。</returns>
		public FieldProperty ExpireDate;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Each FieldProperty describes one column of auth_auto_login. The last argument is true
		/// exactly for login_id and random_key, the columns GetPrimaryKeys yields, so keep the two
		/// in step when columns change.
		/// </summary>
		public AuthAutoLoginTableProperty() {

			EntityName = "auth_auto_login";
			LoginId = FieldProperty.NewInstance("varchar" ,"auth_auto_login" , "login_id" , "[login_id]" , 64 , 0 , 0 , false , "" ,true);
			RandomKey = FieldProperty.NewInstance("varchar" ,"auth_auto_login" , "random_key" , "[random_key]" , 100 , 0 , 0 , false , "" ,true);
			IdentityDataType = FieldProperty.NewInstance("varchar" ,"auth_auto_login" , "identity_data_type" , "[identity_data_type]" , 100 , 0 , 0 , false , "" ,false);
			IdentityData = FieldProperty.NewInstance("varchar" ,"auth_auto_login" , "identity_data" , "[identity_data]" , 4000 , 0 , 0 , false , "" ,false);
			ExpireDate = FieldProperty.NewInstance("datetime" ,"auth_auto_login" , "expire_date" , "[expire_date]" , 16 , 23 , 3 , false , null ,false);
		}

		#endregion
		#region メソッド

		/// <summary>
		/// プロパティ情報のIEnumeratorを返却します。
		/// </summary>
		/// <returns>プロパティのIEnumerator。</returns>
		/// <remarks>プロパティ情報全てのIEnumeratorを返却します。</remarks>
		/// <example>
		/// <code>
		/// IEnumerator enum = property.GetFields();
		/// foreach(FieldProperty field in enum){
		/// 	;
		/// }
		/// </code>
		/// </example>
		public override IEnumerator<FieldProperty> GetFields() {
			// Yields every column in declaration order. A new column needs a field, a line in the
			// constructor and a line here, or callers walking the columns will not see it.
			yield return LoginId;
			yield return RandomKey;
			yield return IdentityDataType;
			yield return IdentityData;
			yield return ExpireDate;
		}

		/// <summary>
		/// プロパティ情報の内キーとなるプロパティ情報のIEnumeratorを返却します。
		/// </summary>
		/// <returns>プロパティの主キーのIEnumerator。</returns>
		/// <remarks>キーとなるプロパティ情報全てのIEnumeratorを返却します。</remarks>
		/// <example>
		/// <code>
		/// InsertSql sql = new InsertSql();
		/// IEnumerator enum = row.Property().GetPk();
		/// foreach(FieldProperty field in enum){
		/// 	sql.InsertValue( field,
		/// }
		/// </code>
		/// </example>
		public override IEnumerator<FieldProperty> GetPrimaryKeys() {
			// The key is composite: one login_id may own several rows that differ only by
			// random_key.
			yield return LoginId;
			yield return RandomKey;
		}

		#endregion

	}
}

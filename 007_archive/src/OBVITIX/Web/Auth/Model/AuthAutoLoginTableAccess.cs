// ------------------------------------------------------------------
// Name        : AuthAutoLoginTableAccess
// Namespace   : OBVITIX.Web.Auth.Model
// Description : This is AuthAutoLoginTableAccess class.
//              
// Create Date : 2012-05-29 22:25:51
//
// ------------------------------------------------------------------
using System;
using OBVITIX.Database;
using System.Data.SqlTypes;



namespace OBVITIX.Web.Auth.Model {
	/// <summary>
	/// テーブルアクセスクラスです。<br />
	/// テーブル自動ログインに対してCRUD操作を実行する機能を提供します。
	/// </summary>
	[Serializable]
	public class AuthAutoLoginTableAccess : OBVITIX.Database.TableAccess<AuthAutoLoginTableRow , AuthAutoLoginTableProperty> {

		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。<br />
		/// 本コンストラクタはDefault接続情報を持つ<see cref="OBVITIX.Database.Connection"/>から自動生成し、プロパティ情報を格納します
		/// </summary>
		protected AuthAutoLoginTableAccess() : base() {
			// The parameterless constructor always binds to the connection registered under the
			// name "default". It is protected, so only subclasses can take this path.
			connection = ConnectionFactory.GetConnectionByName("default");
			property = new AuthAutoLoginTableProperty() ;
		}

		/// <summary>
		/// コンストラクタです。<br />
		/// 本コンストラクタは指定した<see cref="OBVITIX.Database.Connection"/>から自動生成し、プロパティ情報を格納します
		/// </summary>
		/// <param name="db"><see cref="OBVITIX.Database.Connection"/>を指定します</param>
		public AuthAutoLoginTableAccess(Connection db) : base(db) {
			// The same db is also passed to the base constructor. Assigning it here makes the
			// field hold it whatever the base does with it.
			connection = db ;
			property = new AuthAutoLoginTableProperty() ;
		}

		/// <summary>
		/// コンストラクタです。<br />
		/// 本コンストラクタは指定した<see cref="OBVITIX.Database.Connection"/>と<see cref="AuthAutoLoginTableProperty"/>を格納します
		/// 通常使用することはありません
		/// </summary>
		/// <param name="db"><see cref="OBVITIX.Database.Connection"/>を指定します</param>
		/// <param name="property"><see cref="AuthAutoLoginTableProperty"/>を指定します</param>
		public AuthAutoLoginTableAccess(Connection db,AuthAutoLoginTableProperty property) : base(db ,property) {
			// The caller's property object is kept as given rather than replaced by a new one, so
			// several access objects can share one property set.
			connection = db ;
			this.property = property ;
		}

		#endregion
	}
}

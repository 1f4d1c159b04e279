// ------------------------------------------------------------------
// Name        : AuthAutoLogin
// Namespace   : OBVITIX.Web.Auth.Model
// Description : This is AuthAutoLogin class.
//              AuthAutoLoginのプロパティ情報を保持するEntityPropertyのリファレンスビューです。
// Create Date : 2012-05-29 22:25:51
//
// ------------------------------------------------------------------
using System;
using OBVITIX.Database;
using OBVITIX.FieldProperties;



namespace OBVITIX.Web.Auth.Model {
	/// <summary>
	/// テーブル自動ログインからカラムの情報を保持するプロパティクラスです。<br />
	/// プロパティクラスのリファレンスビューです。<br/>
	/// 自動ログインのプロパティ情報を保持します。
	/// </summary>
	[Serializable]
	public class AuthAutoLoginProperty : OBVITIX.Web.Auth.Model.AuthAutoLoginTableProperty  {

	}
}

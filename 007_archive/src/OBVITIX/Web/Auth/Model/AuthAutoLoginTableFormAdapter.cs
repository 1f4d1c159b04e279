// ------------------------------------------------------------------
// Name        : AuthAutoLoginFormAdapter
// Namespace   : OBVITIX.Web.Auth.Model
// Description : This is AuthAutoLoginFormAdapter class.
//              
// Create Date : 2012-05-29 22:25:51
//
// ------------------------------------------------------------------
using OBVITIX.Models;
using System ;
using OBVITIX.Util;

namespace OBVITIX.Web.Auth.Model {
	/// <summary>
	/// フォームアダプタのクラスです。<br/>
	/// </summary>
	public class AuthAutoLoginTableFormAdapter : OBVITIX.Forms.FormAdapter  {

		#region メンバ宣言
		/// <summary>
		/// Holds the row given to SetEntity. GetEntity returns it and UpdateEntity writes into it,
		/// so SetEntity must run first: before that, GetEntity returns null and UpdateEntity fails
		/// on the null row.
		/// </summary>
		private AuthAutoLoginTableRow table;
		#endregion

		#region コンストラクタ
		#endregion

		#region プロパティ

		/// <summary>
		/// These five elements match the five columns of AuthAutoLoginTableProperty, and every
		/// method below handles them one by one in this order, so a new column needs a line in each
		/// method.
		/// </summary>
		public OBVITIX.Forms.FormAdapterElement LoginId;
		public OBVITIX.Forms.FormAdapterElement RandomKey;
		public OBVITIX.Forms.FormAdapterElement IdentityDataType;
		public OBVITIX.Forms.FormAdapterElement IdentityData;
		public OBVITIX.Forms.FormAdapterElement ExpireDate;
		#endregion


		#region メソッド(抽象メソッドのオーバーライド

		/// <summary>
		/// 自動ログインのエンティティを返却します。
		/// </summary>
		/// <returns>自動ログインのエンティティ</returns>
		/// <remarks>自動ログインのAuthAutoLoginEntityを返却します。</remarks>
		public override Entity GetEntity() {
			return table;
		}

		/// <summary>
		/// フォームを描画します。
		/// </summary>
		/// <example>
		/// <code>
		/// protected void Page_PreRender(object sender, EventArgs e) {
		/// 	((OBVITIX.Web.Forms.IFormAdapter)
		/// 		form.FormAdapter).RenderView();
		/// }
		/// </code>
		/// </example>
		public override void RenderView() {
			LoginId.Render() ;
			RandomKey.Render() ;
			IdentityDataType.Render() ;
			IdentityData.Render() ;
			ExpireDate.Render() ;
		}

		public override void SetEntity(Entity entity) {

			// The cast throws InvalidCastException for any entity that is not an
			// AuthAutoLoginTableRow, and it does so before any element is set.
			table = (AuthAutoLoginTableRow)entity ;
			LoginId.SetValue(table.LoginId) ;
			RandomKey.SetValue(table.RandomKey) ;
			IdentityDataType.SetValue(table.IdentityDataType) ;
			IdentityData.SetValue(table.IdentityData) ;
			ExpireDate.SetValue(table.ExpireDate) ;
		}

		/// <summary>
		/// フォームに入力された値でエンティティを更新します。
		/// </summary>
		/// <example>
		/// <code>
		/// if( form.Validate() ) {
		///    form.UpdateEntity();
		/// }
		/// </code>
		/// </example>
		public override void UpdateEntity() {
			// The four text fields go through StringUtil.StringValue and ExpireDate goes through
			// DateUtil.DateValue, matching the varchar and datetime columns declared in
			// AuthAutoLoginTableProperty.
			table.LoginId = StringUtil.StringValue( LoginId.GetValue());
			table.RandomKey = StringUtil.StringValue( RandomKey.GetValue());
			table.IdentityDataType = StringUtil.StringValue( IdentityDataType.GetValue());
			table.IdentityData = StringUtil.StringValue( IdentityData.GetValue());
			table.ExpireDate = DateUtil.DateValue(ExpireDate.GetValue());
		}

		/// <summary>
		/// フォームに入力された値で、フィールドの値を上書きします。
		/// </summary>
		/// <example>
		/// <code>
		/// if( form.Validate() ) {
		///    form.UpdateFields();
		/// }
		/// </code>
		/// </example>
		public override void UpdateFields() {
			LoginId.UpdateField();
			RandomKey.UpdateField();
			IdentityDataType.UpdateField();
			IdentityData.UpdateField();
			ExpireDate.UpdateField();
		}

		/// <summary>
		/// フォームアダプタを検証します。
		/// 検証結果のメッセージはMessageプロパティに格納されます。
		/// </summary>
		/// <returns>フォームアダプタが検証成功の場合：true、検証失敗の場合：false</returns>
		/// <example>
		/// <code>
		/// if( form.Validate() ) {
		/// 	form.UpdateEntity();
		/// }
		/// </code>
		/// </example>
		public override bool Validate() {
			// Every element is validated even after an earlier one fails, so messages gets one
			// error for each failing field. For example, if RandomKey and ExpireDate fail, two
			// messages are added and false is returned.
			bool success = true ;
			if (!LoginId.Validate()) {
				success = false ;
				messages.Add(LoginId.ErrorMessage);
			}
			if (!RandomKey.Validate()) {
				success = false ;
				messages.Add(RandomKey.ErrorMessage);
			}
			if (!IdentityDataType.Validate()) {
				success = false ;
				messages.Add(IdentityDataType.ErrorMessage);
			}
			if (!IdentityData.Validate()) {
				success = false ;
				messages.Add(IdentityData.ErrorMessage);
			}
			if (!ExpireDate.Validate()) {
				success = false ;
				messages.Add(ExpireDate.ErrorMessage);
			}
			return success;
		}
		#endregion

	}
}

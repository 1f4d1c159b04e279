/*
 * Handles a login page's buttons. Login_Click checks the typed ID and password through
 * Authentication, Logout_Click ends the current login, and Invalidate_Click revokes the typed ID's
 * authentication through the provider factory. ShowStatus reports the current identity on the
 * first load and after a successful login.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using OBVITIX.Auth;
using OBVITIX.Web.Auth;

namespace Example
{
	/// <summary>
	/// Login.aspx と auto/Login.aspx の処理。認証の保存先は各フォルダの web.config の authenticate セクションで決まる
	/// </summary>
	public class LoginPage : Page
	{
		protected TextBox txtLoginId;
		protected TextBox txtPassword;
		protected Label lblStatus;

		protected void Login_Click(object sender, EventArgs e)
		{
			if (!new Authentication().Authenticate(txtLoginId.Text, txtPassword.Text))
			{
				lblStatus.Text = "ログインIDまたはパスワードが違います";
				return;
			}
			// Reached only when authentication succeeded, so the label shows the new identity.
			ShowStatus();
		}

		protected void Logout_Click(object sender, EventArgs e)
		{
			new Authentication().LogOut();
			lblStatus.Text = "ログアウトしました";
		}

		/// <summary>入力したログインIDの認証を破棄する（そのユーザの次の要求から未ログイン）</summary>
		protected void Invalidate_Click(object sender, EventArgs e)
		{
			AuthProviderFactory.GetInstance().Invalidate(txtLoginId.Text);
			lblStatus.Text = "無効にしました: " + txtLoginId.Text;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack) ShowStatus();
		}

		private void ShowStatus()
		{
			Identity identity = new Authentication().GetIdentity();
			lblStatus.Text = identity == null ? "未ログイン" : "ログイン中: " + identity.Name + " (User: " + User.Identity.Name + ")";
		}
	}
}

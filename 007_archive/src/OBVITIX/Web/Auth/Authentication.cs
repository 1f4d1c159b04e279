/*
 * Signs users in through the provider from AuthProviderFactory and carries each user's name and
 * roles in an encrypted forms-authentication cookie. Authenticate writes the cookie.
 * AuthenticateRequest reads it on later requests to set HttpContext.User. LogOut clears both the
 * provider's state and the forms sign-in.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Security;

using OBVITIX.Auth;

namespace OBVITIX.Web.Auth
{
    public class Authentication
    {

        /// <summary>
        /// Returns false without touching the response when the provider rejects the credentials.
        /// Otherwise it packs the identity's role names into the ticket's user data and adds the
        /// cookie to the response.
        /// </summary>
        public bool Authenticate(string loginId, string password)
        {
            HttpContext context = HttpContext.Current;
            AuthProvider provider = AuthProviderFactory.GetInstance();
            if (!provider.Authenticate(loginId, password))
                return false;

            Identity identity = provider.GetIdentity();
            // Roles are joined with '|', so roles admin and user give "admin|user". A role name
            // that itself holds '|' would come back as two roles in AuthenticateRequest.
            string roleString = "";
            foreach (OBVITIX.Acl.IAclRole role in identity.Roles)
            {
                if (roleString.Length > 0)
                    roleString += "|";
                roleString += role.name;
            }
            FormsAuthenticationTicket ticket
				=  new FormsAuthenticationTicket(
					1,  // バージョン
					identity.Name, // ユーザ名
					DateTime.Now, // 発行日時
					DateTime.Now.AddMinutes(1), // 有効期限
					true,  // Cookieの持続性
					roleString // role｜role｜role
                );

			// cookieを発行
			HttpCookie cookie
				= new HttpCookie(FormsAuthentication.FormsCookieName,FormsAuthentication.Encrypt(ticket));
			// The cookie's own lifetime is separate from the ticket's expiry, and
			// AuthenticateRequest checks the ticket's expiry after decrypting.
			cookie.Expires = DateTime.Now.AddYears(50);
			context.Response.Cookies.Add(cookie);

            return true;
        }

    	public OBVITIX.Auth.Identity GetIdentity()
    	{
			AuthProvider provider = AuthProviderFactory.GetInstance();
			return provider.GetIdentity();
    	}

    	public void AuthenticateRequest()
    	{
			HttpContext context = HttpContext.Current;
			// 使用するクッキー名を取得
			string cookieName = FormsAuthentication.FormsCookieName;
			// クッキーを取得
			HttpCookie cookie = context.Request.Cookies[cookieName];

			// クッキーが空ならキャンセル
			if( null == cookie )
			{
				return;
			}

			// チケットを復号化
			FormsAuthenticationTicket ticket = null;
			ticket = FormsAuthentication.Decrypt( cookie.Value );

			// チケットが空か期限切れならキャンセル
			if( null == ticket || ticket.Expired )
			{
				return;
			}
			// Splits the user data written by Authenticate back into role names. A user with no
			// roles gives empty user data, which splits into one empty role string.
			string[] Roles = ticket.UserData.Split(new char[] {'|'});

			// USERオブジェクトのインスタンスを作成
			GenericIdentity identity = new GenericIdentity( ticket.Name, "FormsAuthentication" );
			GenericPrincipal user = new GenericPrincipal( identity, Roles );

			// User.Identity.NameにチケットからとったUsernameを割り当てる
			context.User = user;
    	}

        public void LogOut()
        {
            AuthProvider provider = AuthProviderFactory.GetInstance();
            provider.Logout();

            FormsAuthentication.SignOut();
        }
    }
}

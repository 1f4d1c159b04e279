/*
 * A base class for pages that adds helpers to check and rebuild the referrer, host and URL, and to
 * convert between site-root and app-relative paths. It also holds a register of client classes and
 * namespaces, created on first use. OnPreRender turns that register into one script block, so any
 * registration has to happen before the PreRender stage to reach the output.
 */
using System;
using System.Web;
using System.Web.UI;
using OBVITIX.Util;

namespace OBVITIX.AspxCommon
{
	/// <summary>
	/// ページの共通基底クラスです。
	/// </summary>
	public abstract class AspxPage : Page
	{


        /// <summary>
        /// Stays null until RegisterClientClass or RegisterClientNameSpace first runs. While it is
        /// null, OnPreRender emits no script block.
        /// </summary>
        protected ClientClassRegister clientClassRegister;



        /// <summary>
        /// 同一ドメインで直前に開いたページのパスを返す
        /// </summary>
        /// <remarks>
        /// ウェブクライアントがリファラを送信しない場合は、前回ポストバック時のページを返す
        /// </remarks>
		public string GetAppPreviousPath()
		{
			// The empty string is returned when the referrer comes from another host or port, or
			// lies outside the application path.
			string path = string.Empty;

			if (Request.UrlReferrer != null)
			{
				Uri preUri = new Uri(Request.UrlReferrer.AbsoluteUri);

				// Both host and port must match, so a referrer on localhost:8080 against a request
				// on localhost:80 gives an empty result.
				if (preUri.Host == Request.Url.Host && preUri.Port == Request.Url.Port)
				{
					// Keeps only paths under the application root, e.g. "/app/list.aspx" when
					// ApplicationPath is "/app".
					if(preUri.AbsolutePath.StartsWith(Request.ApplicationPath))
					{
						path = preUri.AbsolutePath;
					}
				}
			}
			else
			{
				////リファラを返さないクライアントのための退避処理
				if (PreviousPage != null)
				{
					// PreviousPage is set only for cross-page postbacks or Server.Transfer, so
					// otherwise the result stays empty.
					path = PreviousPage.Request.Path;
				}
			}

			return path;
		}

        /// <summary>
        /// 絶対パスを相対パスに変換
        /// </summary>
        /// <param name="url">変換元URL</param>
        /// <returns></returns>
		public static string RelativePath(string url)
		{
            if (url.StartsWith("/"))
            {
                // A site-root path becomes app-relative: "/img/a.png" turns into "~/img/a.png";
                // any other input is returned unchanged.
                return "~" + url;
            }
	
			return url;
		}

        /// <summary>
        /// 相対パスを絶対パスに変換
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string AbsolutePath(string url)
        {
            if (url.StartsWith("/"))
            {
                // A leading slash is read as app-relative, so with application "/app" the input
                // "/img/a.png" resolves to "/app/img/a.png".
                return Page.ResolveUrl("~" + url);
            }

            return Page.ResolveUrl(url);
        }

		/// <summary>
		/// 現在のページがあるドメイン 
		/// </summary>
		public string CurrentDomain 
		{
			get
			{
				// The Host header can include the port, e.g. "example.com:8080".
				return Request.ServerVariables["HTTP_HOST"];
			}
		}


        /// <summary>
        /// HOST項目からポートを削除して返す
        /// </summary>
        /// <param name="host">HOST項目</param>
        /// <returns>ポートを取り除いたHOST名</returns>
		public static string getHost(string host)
		{
			// Keeps only what comes before the first colon: "example.com:8080" gives
			// "example.com".
			int p = host.IndexOf(":");
			if (p < 0) return host;

			return host.Substring(0,p);
		}


        /// <summary>
        /// リファラのチェック
        /// </summary>
        /// <returns>現在のページのオリジンと、リファラが一致するかどうか</returns>
		public virtual bool isValidReferer() 
		{
			// Only host names are compared, and ports are ignored. A missing referrer gives "",
			// which does not match a non-empty host, so the method returns false.
			return RefererHost == getHost(CurrentDomain);
		}

        /// <summary>
        /// リファラ
        /// </summary>
		public string Referer
		{ 
			get 
			{ 
				Uri r = Request.UrlReferrer;
				// Returns an empty string rather than null when the client sent no referrer.
				if (r == null) return ""; 

				return StringUtil.StringValue(r.AbsoluteUri);
			} 
		}


        /// <summary>
        /// リファラのホスト名(ポート名は除く)
        /// </summary>
		public string RefererHost
		{
			get
			{
				Uri r = Request.UrlReferrer;
				if (r == null) return ""; 

				// Uri.Host already holds no port, so getHost returns it as is.
				return getHost(r.Host);
			}
		}

        /// <summary>
        /// 動的にパスを書き換えたときに bookmark などのパスを再構築するために使用
        /// </summary>
        /// <returns></returns>
		public string RebuildCurrentUrl()
		{
			string host = Request.ServerVariables["HTTP_HOST"];
			string currentUrl = StringUtil.StringValue(Request.Url.AbsoluteUri);

			int splitPoint = currentUrl.IndexOf("//");
			int pathBeginPoint = currentUrl.IndexOf("/", splitPoint + 2);

			string protocol = currentUrl.Substring(0, splitPoint);
			// AbsoluteUri includes the query, so the rebuilt URL keeps it.
			string path = currentUrl.Substring(pathBeginPoint);

			return protocol + "//" + host + path;
		}


		/******************************************/
		/**	以下予約機能						***/
		/******************************************/

		public bool IsInAsyncPostBack
		{
			get
			{
				ScriptManager curr = ScriptManager.GetCurrent(this);
				// A page without a ScriptManager is never treated as being in an async postback.
				if (curr == null) return false;

				return curr.IsInAsyncPostBack;
			}
		}


        /// <summary>
        /// クライアントサイドで使用するクラスを登録します
        /// </summary>
        /// <param name="t"></param>
        public void RegisterClientClass(Type t)
        {
             // The register is created lazily, so pages that register nothing pay no cost.
             if (clientClassRegister == null) clientClassRegister = new ClientClassRegister();
			 clientClassRegister.RegisterClass(t); 
        }

        public void RegisterClientNameSpace(string n)
        {
            if (clientClassRegister == null) clientClassRegister = new ClientClassRegister();
            clientClassRegister.RegisterNameSpace(n); 
        }

        /// <summary>
        /// 登録されたクライアントクラスをスクリプトブロックとして出力します
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The fixed key under typeof(AspxPage) yields one block per page. The true argument
            // wraps the script in script tags.
            if (clientClassRegister != null) ClientScript.RegisterClientScriptBlock(typeof(AspxPage), "ClientClassRegister", clientClassRegister.BuildScriptBlock(), true);
        }


	}
}

<%@ Application Language="C#" %>
<script runat="server">
	// ウェブアプリケーションとしての受け口: 要求ごとにフォーム認証のチケットから User を作り、未処理の例外をログに書く
	protected void Application_AuthenticateRequest(object sender, EventArgs e)
	{
		new OBVITIX.Web.Auth.Authentication().AuthenticateRequest();
	}

	protected void Application_Error(object sender, EventArgs e)
	{
		new OBVITIX.Web.ErrorHandler.ApplicationErrorHandler().HandleError(Server.GetLastError());
	}
</script>

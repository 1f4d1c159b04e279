<%@ Page Language="C#" Inherits="Example.LoginPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>W4 Login</title></head>
<body>
<form id="form1" runat="server">
	<asp:TextBox ID="txtLoginId" runat="server" /> <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
	<asp:Button ID="btnLogin" runat="server" Text="ログイン" OnClick="Login_Click" />
	<asp:Button ID="btnLogout" runat="server" Text="ログアウト" OnClick="Logout_Click" />
	<asp:Button ID="btnInvalidate" runat="server" Text="無効にする" OnClick="Invalidate_Click" />
	<p><asp:Label ID="lblStatus" runat="server" /></p>
</form>
</body>
</html>

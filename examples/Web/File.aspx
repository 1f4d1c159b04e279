<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="OBVITIX.Web.Util" %>
<script runat="server">
	// W2: 送られたファイルを App_Data/uploads に保存し（?via=httpfile なら HttpFile が保存する）、?name= で内容の型を付けて返す
	//     （型は Download が埋め込みリソース OBVITIX.Web.mime.types から、?via=httpfile なら HttpFile がサイトの mime.types から引く）
	string UploadDir { get { return Server.MapPath("~/App_Data/uploads"); } }

	protected void Page_Load(object sender, EventArgs e)
	{
		Directory.CreateDirectory(UploadDir);
		string name = Request.QueryString["name"];
		if (name == null) return;

		string path = Path.Combine(UploadDir, Path.GetFileName(name));
		int size;
		if (Request.QueryString["via"] == "httpfile")
			size = new OBVITIX.AspxCommon.HttpFile().Display(path, name, Response);
		else if (Request.QueryString["attach"] != null)
			size = new Download().AsAttachment(path, name, Response);
		else
			size = new Download().AsContent(path, name, Response);
		if (size == 0)
		{
			Response.StatusCode = 404;
			lblMessage.Text = "ファイルがありません: " + Server.HtmlEncode(name);
		}
	}

	protected void Upload_Click(object sender, EventArgs e)
	{
		if (Request.QueryString["via"] == "httpfile")
		{
			lblMessage.Text = "保存しました: " + new OBVITIX.AspxCommon.HttpFile().SaveUploadFile(UploadDir, fileUpload.UniqueID, Request) + " バイト";
			return;
		}
		Upload upload = new Upload();
		string name = upload.GetUploadFileName(fileUpload);
		if (string.IsNullOrEmpty(name) || upload.Save(Path.Combine(UploadDir, name), fileUpload) == 0)
		{
			lblMessage.Text = "ファイルを選んでください";
			return;
		}
		lblMessage.Text = "保存しました: " + Server.HtmlEncode(name);
	}
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>W2 Upload/Download</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
	<asp:FileUpload ID="fileUpload" runat="server" />
	<asp:Button ID="btnUpload" runat="server" Text="アップロード" OnClick="Upload_Click" />
	<p><asp:Label ID="lblMessage" runat="server" /></p>
	<ul>
	<% foreach (string f in Directory.GetFiles(UploadDir)) { string n = Path.GetFileName(f); %>
		<li><a href="File.aspx?name=<%= HttpUtility.UrlEncode(n) %>"><%= Server.HtmlEncode(n) %></a></li>
	<% } %>
	</ul>
</form>
</body>
</html>

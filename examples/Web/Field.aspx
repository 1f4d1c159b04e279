<%@ Page Language="C#" Inherits="OBVITIX.AspxCommon.AspxPage" %>
<%@ Import Namespace="OBVITIX.AspxCommon" %>
<%@ Import Namespace="OBVITIX.FieldProperties" %>
<script runat="server">
	// W1: 入力項目を FieldProperty から装飾し、チェック用スクリプトとクライアントクラスを出力する。リファラを確かめ、現在の URL を組み立て直す
	FieldProperty nameField = FieldProperty.NewInstance("varchar", "customer", "name", "氏名", 20, 0, 0, false, "", false);
	FieldProperty ageField = FieldProperty.NewInstance("int", "customer", "age", "年齢", 0, 0, 0, true, null, false);

	protected void Page_Load(object sender, EventArgs e)
	{
		RegisterClientClass(typeof(Example.Customer));
		UIHelper.InitFieldObject(nameField, txtName);
		UIHelper.InitFieldObject(ageField, txtAge);
		ClientScript.RegisterClientScriptInclude("pageBase", ResolveUrl("~/Scripts/pageBase.js"));
		ClientScript.RegisterClientScriptBlock(GetType(), "check",
			UIHelper.BuildFieldCheckScript(nameField, txtName) + UIHelper.BuildFieldCheckScript(ageField, txtAge), true);
		lblPage.Text = UIHelper.GetPageNumberDisplay(45, 21, 10);
		lblReferer.Text = string.Format("RebuildCurrentUrl={0} isValidReferer={1}", RebuildCurrentUrl(), isValidReferer());
	}
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>W1 AspxPage</title></head>
<body>
<form id="form1" runat="server" onsubmit="return checkAll();">
	<asp:TextBox ID="txtName" runat="server" /> <asp:TextBox ID="txtAge" runat="server" />
	<asp:Button ID="btnSend" runat="server" Text="送信" />
	<div id="message"></div>
	<asp:Label ID="lblPage" runat="server" />
	<asp:Label ID="lblReferer" runat="server" />
</form>
<script type="text/javascript">
	// InitFieldObject が付けたイベントの受け口
	function show() { document.getElementById('message').innerHTML = ValidationMessage.replace(/\r\n/g, '<br />'); }
	function txtName_onFocus(o) { }
	function txtName_onBlur(o) { }
	function txtName_onChange(o) { ValidationMessage = ''; txtName_check(); show(); }
	function txtAge_onFocus(o) { }
	function txtAge_onBlur(o) { }
	function txtAge_onChange(o) { ValidationMessage = ''; txtAge_check(); show(); }
	function checkAll() { ValidationMessage = ''; var ok = txtName_check() & txtAge_check(); show(); return ok == 1; }
	var customer = new Example.Customer();
</script>
</body>
</html>

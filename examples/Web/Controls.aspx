<%@ Page Language="C#" %>
<%@ Register Assembly="GARRATIA.Web" Namespace="OBVITIX.Web.Controls" TagPrefix="obvitix" %>
<%@ Register TagPrefix="ex" TagName="PopupPanel" Src="~/Controls/PopupPanel.ascx" %>
<%@ Register TagPrefix="ex" TagName="OverlayPanel" Src="~/Controls/OverlayPanel.ascx" %>
<script runat="server">
	// W3: パネル、スタイルシートの参照、ポストバックで状態を保ちラベルに色を付けたチェックボックス・ラジオボタン
	protected void Page_Load(object sender, EventArgs e)
	{
		chkAgree.LabelStyle["color"] = "green";
		rdoRed.LabelStyle["color"] = "red";
		lblState.Text = string.Format("agree={0} red={1} blue={2}", chkAgree.Checked, rdoRed.Checked, rdoBlue.Checked);
	}
</script>
<!DOCTYPE html>
<html>
<head runat="server">
	<meta charset="utf-8" />
	<title>W3 Controls</title>
	<obvitix:StyleSheetManager ID="styleSheetManager" runat="server">
		<StyleSheets>
			<obvitix:StyleSheetReference Path="~/css/base.css" />
			<obvitix:StyleSheetReference Path="~/css/page.css" />
		</StyleSheets>
	</obvitix:StyleSheetManager>
</head>
<body>
<form id="form1" runat="server">
	<asp:ScriptManager ID="scriptManager" runat="server">
		<Scripts><asp:ScriptReference Path="Scripts/panel.js" /></Scripts>
	</asp:ScriptManager>
	<obvitix:StyleSheetManagerProxy ID="styleSheetProxy" runat="server">
		<StyleSheets>
			<obvitix:StyleSheetReference Path="~/css/page.css" />
			<obvitix:StyleSheetReference Path="~/css/panel.css" />
		</StyleSheets>
	</obvitix:StyleSheetManagerProxy>
	<ex:PopupPanel ID="popupPanel" runat="server" JsClassName="Example.Panel" HelpUrl="~/Field.aspx" Modal="true" />
	<ex:OverlayPanel ID="overlayPanel" runat="server" JsClassName="Example.Panel" FixedCenter="true" />
	<obvitix:CheckBoxEx ID="chkAgree" runat="server" Text="同意する" />
	<obvitix:RadioButtonEx ID="rdoRed" runat="server" GroupName="color" Value="red" Text="赤" />
	<obvitix:RadioButtonEx ID="rdoBlue" runat="server" GroupName="color" Value="blue" Text="青" />
	<asp:Button ID="btnSend" runat="server" Text="送信" />
	<p><asp:Label ID="lblState" runat="server" /></p>
</form>
</body>
</html>

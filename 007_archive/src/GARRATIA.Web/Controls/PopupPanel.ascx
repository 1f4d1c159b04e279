<%@ Control Language="C#" Inherits="OBVITIX.Web.Controls.PopupPanel" %>
<asp:Panel ID="BasePanel" runat="server">
	<asp:Panel ID="HeaderPanel" runat="server" CssClass="hd">ポップアップ</asp:Panel>
	<div class="bd">PopupPanel の本文</div>
</asp:Panel>

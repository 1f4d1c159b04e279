<%@ Control Language="C#" Inherits="OBVITIX.Web.Controls.OverlayPanel" %>
<asp:Panel ID="BasePanel" runat="server">
	<div class="bd">OverlayPanel の本文</div>
</asp:Panel>

<%@ Control Language="C#" Inherits="OBVITIX.Web.Controls.PopupPanel" %>
<%-- PopupPanel の画面: サイトはこのファイルを写し、パネルの中身を BasePanel の中 (HeaderPanel の後) に書く --%>
<asp:Panel ID="BasePanel" runat="server">
	<asp:Panel ID="HeaderPanel" runat="server" CssClass="hd"></asp:Panel>
</asp:Panel>

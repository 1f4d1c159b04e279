<%@ Control Language="C#" Inherits="OBVITIX.Web.Controls.OverlayPanel" %>
<%-- OverlayPanel の画面: サイトはこのファイルを写し、パネルの中身を BasePanel の中に書く --%>
<asp:Panel ID="BasePanel" runat="server">
</asp:Panel>

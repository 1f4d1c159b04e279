<%@ WebService Language="C#" CodeBehind="DbWebService.asmx.cs" Class="OBVITIX.Database.Service.DbWebService, DbWebService" %>
<%-- Stand-in for the DbWebService server (not in the tree) that 006's DbWebServiceReference calls. --%>

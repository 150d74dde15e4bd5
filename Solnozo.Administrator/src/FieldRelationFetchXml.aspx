<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.FieldRelationFetchXml" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h2>Importere fra XML for <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server" />
	<asp:Panel ID="pnlItems" runat="server" />
</asp:Content>

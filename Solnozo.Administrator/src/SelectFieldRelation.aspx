<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.SelectFieldRelation" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h2>Feltverdier for <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:Label ID="lblPrompt" runat="server" Text="Velg felt å redigere:" />
		<asp:Panel ID="pnlFieldRelations" runat="server" />
	</asp:Panel>
</asp:Content>

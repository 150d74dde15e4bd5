<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.SelectFieldValues" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h2>Hent eksisterende verdier <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Label ID="Label1" runat="server" Text="Skjema:" />
	<asp:DropDownList ID="ddlTemplate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTemplate_SelectedIndexChanged" /><br />
	<asp:Label ID="Label2" runat="server" Text="Felt:" />
	<asp:DropDownList ID="ddlFieldRelation" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFieldRelation_SelectedIndexChanged" />
	<asp:Panel ID="pnlItems" runat="server" />
	<asp:Button ID="btnImport" runat="server" Text="Importer verdiene" OnClick="btnImport_Click" />
	<asp:Label ID="FeilMelding" runat="server" ForeColor="Red" />
</asp:Content>

<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.Main" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h1>Skjemaer</h1></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server" />
	<asp:Panel ID="pnlContent" runat="server" />
</asp:Content>

<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="false" Inherits="Solnozo.Administrator.SecurityLevelOnSubscription" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<sol:Breadcrumb ID="breadcrumb1" runat="server" />
	<asp:Panel ID="pnlHeading" runat="server"><h2>Sikkerhetsnivå for <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:Label ID="lblSecurityLevel" runat="server" Text="Sikkerhetsnivå:" />
		<asp:DropDownList ID="ddlSecurityLevel" runat="server">
			<asp:ListItem Value="0" Text="Ikke satt" />
			<asp:ListItem Value="1" Text="Nivå 1" />
			<asp:ListItem Value="2" Text="Nivå 2" />
			<asp:ListItem Value="3" Text="Nivå 3" />
			<asp:ListItem Value="4" Text="Nivå 4" />
		</asp:DropDownList><br />
		<asp:LinkButton ID="lnkBtnSave" runat="server" Text="Lagre" OnClick="lnkBtnSave_Click" />
	</asp:Panel>
</asp:Content>

<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.StartStopSubscription" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<sol:Breadcrumb ID="breadcrumb1" runat="server" />
	<asp:Panel ID="pnlHeading" runat="server"><h2>Publisering av <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:CheckBox ID="chkEnabled" runat="server" Text="Aktiv" AutoPostBack="true" OnCheckedChanged="chkEnabled_OnCheckedChanged" /><br />
		Start: <asp:TextBox ID="txtStart" runat="server" /> <asp:Label ID="lblStart" runat="server" ForeColor="Red" /><br />
		Stopp: <asp:TextBox ID="txtStopp" runat="server" /> <asp:Label ID="lblStopp" runat="server" ForeColor="Red" /><br />
		<asp:Button ID="btnSave" runat="server" Text="Lagre" OnClick="btnSave_OnClick" />
		<asp:Label ID="lblSuccess" runat="server" />
	</asp:Panel>
</asp:Content>

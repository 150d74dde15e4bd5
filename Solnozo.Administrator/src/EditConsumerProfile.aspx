<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="false" Inherits="Solnozo.Administrator.EditConsumerProfile" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<sol:Breadcrumb ID="breadcrumb1" runat="server" />
	<asp:Panel ID="pnlHeading" runat="server"><h2>Profil <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:Label ID="lblReturnUrlSend" runat="server" Text="Retur-URL etter sending:" />
		<asp:TextBox ID="txtReturnUrlSend" runat="server" Columns="60" />
		<asp:CustomValidator ID="returnUrlSendValidator" runat="server" ControlToValidate="txtReturnUrlSend" OnServerValidate="CheckSendUrl" Text="Ugyldig URL." /><br />
		<asp:Label ID="lblReturnUrlAbort" runat="server" Text="Retur-URL etter avbryt:" />
		<asp:TextBox ID="txtReturnUrlAbort" runat="server" Columns="60" />
		<asp:CustomValidator ID="returnUrlAbortValidator" runat="server" ControlToValidate="txtReturnUrlAbort" OnServerValidate="CheckAbortUrl" Text="Ugyldig URL." /><br />
		<asp:Label ID="lblReturnUrlSave" runat="server" Text="Retur-URL etter lagring:" />
		<asp:TextBox ID="txtReturnUrlSave" runat="server" Columns="60" />
		<asp:CustomValidator ID="returnUrlSaveValidator" runat="server" ControlToValidate="txtReturnUrlSave" OnServerValidate="CheckSaveUrl" Text="Ugyldig URL." /><br />
		<asp:LinkButton ID="lnkBtnSave" runat="server" Text="Lagre" />
	</asp:Panel>
</asp:Content>

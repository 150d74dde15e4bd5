<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.XslParamsOnSubscription" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<sol:Breadcrumb ID="breadcrumb1" runat="server" />
	<h2>Parametre</h2>
	<asp:Label ID="_lblMessage" runat="server" />
	<asp:Panel ID="_pnlContent" runat="server" />
	<asp:Button ID="_btnSave" runat="server" Text="Lagre" Enabled="false" OnClick="_btnSave_Click" />
	<asp:Button ID="_btnReset" runat="server" Text="Tilbakestill" CausesValidation="false" OnClick="_btnReset_Click" />
</asp:Content>

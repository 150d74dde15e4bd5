<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.DifiSignOnSubscription" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlHeading" runat="server"><h2>Signering <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server" />
</asp:Content>

<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.LogIn" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<h1>Logg inn</h1>
	<p>
		<asp:Label ID="Label1" runat="server" AssociatedControlID="txtUsername" Text="Brukernavn" />
		<asp:TextBox ID="txtUsername" runat="server" />
		<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtUsername" ErrorMessage="Brukernavn må fylles ut" />
	</p>
	<p>
		<asp:Label ID="Label2" runat="server" AssociatedControlID="txtPassword" Text="Passord" />
		<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
		<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtPassword" ErrorMessage="Passord må fylles ut" />
	</p>
	<asp:Button ID="btnOK" runat="server" Text="Logg inn" OnClick="btnOK_Click" />
	<p><asp:Label ID="lblLoginException" runat="server" ForeColor="Red" /></p>
</asp:Content>

<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.Dibs" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<h2>DIBS</h2>
	Merchant ID: <asp:TextBox ID="txtMerchantId" runat="server" />
	<asp:RequiredFieldValidator ID="requiredMerchantId" runat="server" ControlToValidate="txtMerchantId" Text="Må fylles ut." /><br />
	HMAC-nøkkel: <asp:TextBox ID="txtHmacNøkkel" runat="server" Columns="60" />
	<asp:RequiredFieldValidator ID="requiredHmac" runat="server" ControlToValidate="txtHmacNøkkel" Text="Må fylles ut." /><br />
	<asp:CheckBox ID="chkTest" runat="server" Text="Testmodus" /><br />
	<asp:Button ID="btnSave" runat="server" Text="Lagre" OnClick="btnSave_OnClick" />
	<asp:Label ID="lblSuccess" runat="server" Text="Lagret." ForeColor="Green" Visible="false" />
	<asp:Label ID="lblFail" runat="server" ForeColor="Red" Visible="false" />
</asp:Content>

<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.EditCategory" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h2>Rediger kategori</h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:Label ID="lblCategoryName" runat="server" Text="Navn:" />
		<asp:TextBox ID="txtCategoryName" runat="server" />
		<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtCategoryName" Text="Navn må fylles ut." /><br />
		<asp:Label ID="lblUrlToImage" runat="server" Text="URL til bilde:" />
		<asp:TextBox ID="txtImageUrl" runat="server" />
		<asp:Label ID="lblRecHeight" runat="server" Text="Anbefalt høyde: 50 px." />
		<asp:Label ID="lblRecWidth" runat="server" Text="Anbefalt bredde: 50 px." /><br />
		Beskrivelse:<br />
		<asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /><br />
		<asp:LinkButton ID="lnkBtnSave" runat="server" Text="Lagre" OnClick="lnkBtnSave_Click" />
		<asp:LinkButton ID="lnkBtnResetCategory" runat="server" Text="Gjenopprett standardverdier" CausesValidation="false" OnClick="lnkBtnResetCategory_Click" />
	</asp:Panel>
</asp:Content>

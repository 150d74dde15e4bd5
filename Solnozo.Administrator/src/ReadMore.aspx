<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.ReadMore" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h2>Les mer om <asp:Label ID="lblTemplateName" runat="server" /></h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:Label ID="lblLinkName" runat="server" Text="Tittel:" />
		<asp:TextBox ID="txtLinkName" runat="server" />
		<asp:Label ID="lblMissingName" runat="server" ForeColor="Red" Text="Tittel må fylles ut." /><br />
		<asp:Label ID="lblUrl" runat="server" Text="URL:" />
		<asp:TextBox ID="txtUrl" runat="server" Columns="60" />
		<asp:Label ID="lblMissingUrl" runat="server" ForeColor="Red" Text="URL må fylles ut." />
		<asp:Label ID="lblInvalidUriFormat" runat="server" ForeColor="Red" Text="Ugyldig URL." /><br />
		<asp:LinkButton ID="lnkBtnSaveReadMoreLink" runat="server" Text="Legg til" />
		<asp:DataGrid ID="dgReadMoresOnEDocumentTemplate" runat="server" AutoGenerateColumns="false" DataKeyField="ReadMoreOnSubscriptionID" DataSource="<%# eDocumentDataSet.ReadMoreOnSubscriptionListItem %>">
			<Columns>
				<asp:BoundColumn DataField="Name" HeaderText="Tittel" />
				<asp:BoundColumn DataField="Url" HeaderText="URL" />
				<asp:BoundColumn DataField="Sequence" HeaderText="Nr." ReadOnly="true" />
				<asp:EditCommandColumn EditText="Endre" UpdateText="Lagre" CancelText="Avbryt" />
				<asp:ButtonColumn CommandName="MoveDown" Text="Ned" />
				<asp:ButtonColumn CommandName="MoveUp" Text="Opp" />
				<asp:ButtonColumn CommandName="Delete" Text="Slett" />
			</Columns>
		</asp:DataGrid>
	</asp:Panel>
</asp:Content>

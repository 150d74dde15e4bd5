<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" Inherits="Solnozo.Administrator.EditCategoryLinks" %>
<%@ Register TagPrefix="sol" Namespace="Solnozo.Administrator.Controls" Assembly="Solnozo.Administrator" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<asp:Panel ID="pnlBreadCrumb" runat="server"><sol:Breadcrumb ID="breadcrumb1" runat="server" /></asp:Panel>
	<asp:Panel ID="pnlHeading" runat="server"><h2>Egne linker</h2></asp:Panel>
	<asp:Panel ID="pnlMessage" runat="server"><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:Panel ID="pnlContent" runat="server">
		<asp:Label ID="lblLinkName" runat="server" Text="Navn:" />
		<asp:TextBox ID="txtLinkName" runat="server" />
		<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtLinkName" Text="Navn må fylles ut." /><br />
		<asp:Label ID="lblUrl" runat="server" Text="URL:" />
		<asp:TextBox ID="txtUrl" runat="server" Columns="60" />
		<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtUrl" Text="URL må fylles ut." />
		<asp:CustomValidator ID="urlValidator" runat="server" ControlToValidate="txtUrl" OnServerValidate="CheckUrl" Text="Ugyldig URL." /><br />
		<asp:Label ID="lblTarget_blank" runat="server" Text="Åpne i nytt vindu:" />
		<asp:CheckBox ID="chkTarget_blank" runat="server" /><br />
		<asp:Label ID="lblLinkType" runat="server" Text="Type:" />
		<asp:DropDownList ID="ddlLinkType" runat="server">
			<asp:ListItem Value="URL" Text="Nettside" />
			<asp:ListItem Value="PDF" Text="PDF" />
			<asp:ListItem Value="DOC" Text="Word" />
		</asp:DropDownList><br />
		Kommentar: <asp:TextBox ID="txtComment" runat="server" Columns="60" /><br />
		<asp:LinkButton ID="lnkBtnSave" runat="server" Text="Legg til" OnClick="lnkBtnSave_Click" />
	</asp:Panel>
	<asp:Panel ID="pnlDgMessage" runat="server"><asp:Label ID="lblDgMessage" runat="server" ForeColor="Red" /></asp:Panel>
	<asp:DataGrid ID="dgLinks" runat="server" AutoGenerateColumns="false" DataKeyField="KommuneSkjemaID">
		<Columns>
			<asp:TemplateColumn HeaderText="Navn">
				<ItemTemplate><%# Eval("Name") %></ItemTemplate>
				<EditItemTemplate><asp:TextBox ID="dgTxtLinkName" runat="server" Text='<%# Eval("Name") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="URL">
				<ItemTemplate><%# Eval("URL") %></ItemTemplate>
				<EditItemTemplate>
					<asp:TextBox ID="dgTxtUrl" runat="server" Text='<%# Eval("URL") %>' />
					<asp:CustomValidator ID="dgUrlValidator" runat="server" ControlToValidate="dgTxtUrl" OnServerValidate="CheckUrlOnUpdate" ValidateEmptyText="true" ValidationGroup="dg" Text="Ugyldig URL." />
				</EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Nytt vindu">
				<ItemTemplate><%# (bool)Eval("OpenInNewWindow") ? "Ja" : "Nei" %></ItemTemplate>
				<EditItemTemplate><asp:CheckBox ID="dgChkTarget_blank" runat="server" Checked='<%# Eval("OpenInNewWindow") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Type">
				<ItemTemplate><%# Eval("[FileType]") %></ItemTemplate>
				<EditItemTemplate>
					<asp:DropDownList ID="dgDdlLinkType" runat="server" SelectedValue='<%# Eval("[FileType]") %>'>
						<asp:ListItem Value="URL" Text="Nettside" />
						<asp:ListItem Value="PDF" Text="PDF" />
						<asp:ListItem Value="DOC" Text="Word" />
					</asp:DropDownList>
				</EditItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Kommentar">
				<ItemTemplate><%# Eval("[Comment]") %></ItemTemplate>
				<EditItemTemplate><asp:TextBox ID="dgTxtComment" runat="server" Text='<%# Eval("[Comment]") %>' /></EditItemTemplate>
			</asp:TemplateColumn>
			<asp:EditCommandColumn EditText="Endre" UpdateText="Lagre" CancelText="Avbryt" ValidationGroup="dg" />
			<asp:TemplateColumn>
				<ItemTemplate><asp:LinkButton ID="lnkDelete" runat="server" Text="Slett" CausesValidation="false" CommandArgument='<%# Eval("KommuneSkjemaID") %>' OnCommand="lnkDelete_Click" /></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</asp:Content>

<%@ Control Language="C#" AutoEventWireup="true" Inherits="Solnozo.Administrator.SearchCriteria" %>
<asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
<table>
	<tr><td>Skjermdialoger:</td><td><asp:ListBox ID="listTemplates" runat="server" SelectionMode="Multiple" DataTextField="Name" DataValueField="eDocumentTemplateID">
		<asp:ListItem Text="[Alle]" Value="00000000-0000-0000-0000-000000000000" Selected="True" />
	</asp:ListBox></td></tr>
	<tr><td>Status:</td><td><asp:CheckBoxList ID="cblStatus" runat="server">
		<asp:ListItem Selected="True">Mottatt</asp:ListItem>
		<asp:ListItem Selected="True">Overføring avbrutt</asp:ListItem>
	</asp:CheckBoxList></td></tr>
	<tr><td>Fra dato:</td><td><asp:TextBox ID="txtFromDate" runat="server" /> <asp:Label ID="lblInvalidFromDate" runat="server" ForeColor="Red" /></td></tr>
	<tr><td>Til dato:</td><td><asp:TextBox ID="txtToDate" runat="server" /> <asp:Label ID="lblInvalidToDate" runat="server" ForeColor="Red" /></td></tr>
	<tr><td>Referansenummer:</td><td><asp:TextBox ID="txtReferenceNumber" runat="server" /> <asp:Label ID="lblInvalidReferenceNumber" runat="server" ForeColor="Red" /></td></tr>
</table>
<asp:Button ID="btnRefresh" runat="server" Text="Søk" OnClick="btnRefresh_Click" />

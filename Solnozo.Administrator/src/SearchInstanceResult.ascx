<%@ Control Language="C#" AutoEventWireup="true" Inherits="Solnozo.Administrator.SearchInstanceResult" %>
<h2>Søknader</h2>
<asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
<asp:GridView ID="gridInstances" runat="server" AutoGenerateColumns="false" OnRowCreated="gridInstances_RowCreated">
	<Columns>
		<asp:BoundField DataField="ReferenceNumber" HeaderText="Referansenummer" />
		<asp:BoundField DataField="TemplateName" HeaderText="Skjermdialog" />
		<asp:BoundField DataField="TemplateFormID" HeaderText="FormID" />
		<asp:BoundField DataField="SubmittedOn" HeaderText="Innsendt dato" />
		<asp:BoundField DataField="IsProcessExecuted" HeaderText="Prosess kjørt" />
	</Columns>
</asp:GridView>
<asp:LinkButton ID="lnkCsv" runat="server" Text="CSV" OnClick="lnkCsv_Click" />

<%@ Control Language="C#" AutoEventWireup="true" Inherits="Solnozo.Administrator.SearchTemplateResult" %>
<h2>Antall per skjermdialog</h2>
<asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
<asp:GridView ID="gridCountPerTemplate" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnRowCreated="gridCountPerTemplate_RowCreated">
	<Columns>
		<asp:BoundField DataField="TemplateName" HeaderText="Skjermdialog" />
		<asp:BoundField DataField="TemplateFormID" HeaderText="FormID" />
		<asp:TemplateField HeaderText="Mottatt" />
		<asp:BoundField DataField="AbortedCount" HeaderText="Overføring avbrutt" />
		<asp:BoundField DataField="SubmittedCount" HeaderText="Totalt antall utfylt" />
	</Columns>
</asp:GridView>
<asp:LinkButton ID="lnkCsv" runat="server" Text="CSV" OnClick="lnkCsv_Click" />

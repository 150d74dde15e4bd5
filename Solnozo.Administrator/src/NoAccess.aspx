<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.NoAccess" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<h1>Ingen tilgang</h1>
	<p>Du har ikke tilgang til denne modulen. Kontakt support@kundestotte.example for å få den aktivert.</p>
</asp:Content>

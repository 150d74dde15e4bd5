<%@ Control Language="C#" AutoEventWireup="true" Inherits="Solnozo.Administrator.SearchDescription" %>
<p><asp:Label ID="lblText" runat="server" /></p>

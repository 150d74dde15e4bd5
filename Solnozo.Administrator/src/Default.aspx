<%@ Page Language="C#" AutoEventWireup="true" Inherits="Solnozo.Administrator._Default" %>
<!DOCTYPE html>
<html>
<head><title>Kundeadministrator</title></head>
<body>
	<form id="Form1" runat="server">
		<a href="LogIn.aspx">Logg inn</a>
	</form>
</body>
</html>

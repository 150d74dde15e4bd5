<%@ Page Language="C#" MasterPageFile="~/Kundeadministrator.Master" AutoEventWireup="true" Inherits="Solnozo.Administrator.Search" %>
<%@ Register TagPrefix="sol" TagName="SearchCriteria" Src="~/SearchCriteria.ascx" %>
<%@ Register TagPrefix="sol" TagName="SearchDescription" Src="~/SearchDescription.ascx" %>
<%@ Register TagPrefix="sol" TagName="SearchTemplateResult" Src="~/SearchTemplateResult.ascx" %>
<%@ Register TagPrefix="sol" TagName="SearchInstanceResult" Src="~/SearchInstanceResult.ascx" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
	<h1>Statistikk</h1>
	<sol:SearchCriteria ID="SearchCriteria1" runat="server" OnUpdated="SearchCriteria1_Updated" />
	<sol:SearchDescription ID="SearchDescription1" runat="server" />
	<sol:SearchTemplateResult ID="SearchTemplateResult1" runat="server" />
	<sol:SearchInstanceResult ID="SearchInstanceResult1" runat="server" />
</asp:Content>

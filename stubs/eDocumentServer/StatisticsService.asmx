<%-- Stand-in for the eDocument form server's StatisticsService endpoint; its class is in stubs/eDocument/StatisticsServiceServer.cs. --%>
<%@ WebService Language="C#" Class="eDocument.Server.StatisticsService, eDocument" %>

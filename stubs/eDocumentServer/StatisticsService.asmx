<%@ WebService Language="C#" Class="eDocument.Server.StatisticsService, eDocument" %>

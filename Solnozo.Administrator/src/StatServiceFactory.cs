/*
 * Builds a StatisticsService proxy whose Url is the eDocument.Server.Url app setting with a
 * trailing slash ensured and "StatisticsService.asmx" appended, so bases ending in "app" or "app/"
 * both give "app/StatisticsService.asmx".
 */
using System;
using System.Configuration;
using Solnozo.Administrator.StatisticsService;

namespace Solnozo.Administrator
{
	internal static class StatServiceFactory
	{
		public static StatisticsService.StatisticsService Create()
		{
			StatisticsService.StatisticsService statService = new StatisticsService.StatisticsService();

			string url = System.Configuration.ConfigurationSettings.AppSettings["eDocument.Server.Url"];
			if (!url.EndsWith("/"))
			{
				url += "/";
			}
			url += "StatisticsService.asmx";

			statService.Url = url;

			return statService;
		}
	}
}

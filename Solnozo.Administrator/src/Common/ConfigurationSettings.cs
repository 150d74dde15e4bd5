/*
 * Reads the Administrator's flags and URLs from appSettings on every access. A flag is true only
 * when its value equals "true" in any letter case, so a missing key, an empty value or "1" all
 * give false. The two URLs come back exactly as stored, or null when the key is missing.
 */
using System;
using System.Configuration;

namespace Solnozo.Administrator.Common
{
	/// <summary>
	/// The Administrator's own appSettings, read under the keys in ConfigKeys.
	/// </summary>
	internal static class ConfigurationSettings
	{
		public static bool HideEditCategoryName
		{
			get { return GetBool(ConfigKeys.HIDEEDITCATEGORYNAME); }
		}

		public static bool ShortUrlFormat
		{
			get { return GetBool(ConfigKeys.SOLNOZOURLSHORTFORMAT); }
		}

		public static bool IncludeViewerAspxPart
		{
			get { return GetBool(ConfigKeys.SOLNOZOURLINCLUDEVIEWERASPX); }
		}

		public static string SolnozoUrl
		{
			get { return ConfigurationManager.AppSettings[ConfigKeys.SOLNOZOURL]; }
		}

		public static string PdfUrl
		{
			get { return ConfigurationManager.AppSettings[ConfigKeys.SOLNOZOPDFURL]; }
		}

		private static bool GetBool(string key)
		{
			return string.Equals(ConfigurationManager.AppSettings[key], "true", StringComparison.OrdinalIgnoreCase);
		}
	}
}

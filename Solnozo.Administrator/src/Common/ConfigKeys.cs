namespace Solnozo.Administrator.Common
{
	/// <summary>
	/// Names of appSettings entries, not the values. Renaming a constant string here means the
	/// config file must be renamed to match.
	/// </summary>
	internal static class ConfigKeys
	{
		/// <summary>
		/// Key for retrieving the solnozo client url from the config file.
		/// </summary>
		public const string SOLNOZOURL = "Solnozo.Administrator.SolnozoUrl";

		/// <summary>
		/// Baseurl must contain a '/' at the end.
		/// 
		/// Example: http://localhost/Solnozo/
		/// </summary>
		public const string SOLNOZOURLINCLUDEVIEWERASPX = "Solnozo.Administrator.SolnozoUrl.IncludeViewerAspx";

		/// <summary>
		/// Each SolnozoUrl variant is its own config entry. The two variant names extend the
		/// base key with a dotted suffix.
		/// </summary>
		public const string SOLNOZOURLSHORTFORMAT = "Solnozo.Administrator.SolnozoUrl.ShortFormat";

		/// <summary>
		/// Key for retrieving the solnozo client url, used to pdf openers from the config file.
		/// </summary>
		public const string SOLNOZOPDFURL = "Solnozo.Administrator.PdfUrl";

		/// <summary>
		/// Key for if the edit category name text box should be visible
		/// </summary>
		public const string HIDEEDITCATEGORYNAME = "Solnozo.Administrator.HideEditCategoryName";
	}
}

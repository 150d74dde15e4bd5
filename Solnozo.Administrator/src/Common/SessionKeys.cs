namespace Solnozo.Administrator.Common
{
    /// <summary>
    /// Names of session variables the pages share. Two pages agree on a value only by using the
    /// same constant, so changing a string here drops whatever is already stored under the old key
    /// in live sessions.
    /// </summary>
    internal sealed class SessionKeys
    {
        #region Consumer related keys

        /// <summary>
        /// Key for where the consumer is stored as a session variable
        /// </summary>
        public const string CONSUMER = "__consumer";

        /// <summary>
        /// Key for storing the index page information between consecutive web pages.
        /// </summary>
        public const string INDEXPAGE = "__ixpg";
        #endregion

        #region Category related keys

        /// <summary>
        /// Key for where the category name is stored as a session variable
        /// </summary>
        public const string CATEGORYNAME = "__ctgnm";

        /// <summary>
        /// Key for where the category id is stored as a session variable
        /// </summary>
        public const string CATEGORYID = "__ctgid";
        #endregion

        #region Subscription related keys

        /// <summary>
        /// Key for where the subscription id is stored as a session variable
        /// </summary>
        public const string SUBSCRIPTIONID = "__subid";

        /// <summary>
        /// The template id and the field relation id are kept under their own keys, apart from the
        /// template name and the field relation object below.
        /// </summary>
        public const string TEMPLATEID = "__tmpltid";
        /// <summary>
        /// This key holds only the id. The field relation object itself is stored under
        /// FIELDRELATION.
        /// </summary>
        public const string FIELDRELATIONID = "__fldrelid";

        /// <summary>
        /// Key for where the template name is stored as a session variable
        /// </summary>
        public const string TEMPLATENAME = "__tmpltnm";
        #endregion

        #region Field relation keys

        /// <summary>
        /// Key for where the field relation is stored as a session variable.
        /// When this is stored here it means that the field relation is in activated mode.
        /// </summary>
        public const string FIELDRELATION = "__fldrel";

        /// <summary>
        /// Key for where the integration items are stored as a session variable.
        /// </summary>
        public const string INTEGRATIONITEMS = "__intgitms";

        /// <summary>
        /// Keys for the column the integration items are sorted by, and whether descending.
        /// </summary>
        public const string SORTCOLUMN = "__sortcol";
        public const string SORTDESCENDING = "__sortdesc";
        #endregion

        #region SelectCategoryTemplate keys

        /// <summary>
        /// Key for where the category and templates dataset are stored as a session variable.
        /// </summary>
        public const string CATEGORIESTEMPLATESDATASET = "__cattempsds";
        #endregion
        
        #region XmlAdapters keys

        /// <summary>
        /// Key for where the xml adapters are stored as a session variable.
        /// </summary>
        public const string XMLADAPTERS = "__xmladpts";
        #endregion

        #region Private constructor

        /// <summary>
        /// Blocks creation of this constants-only class.
        /// </summary>
        private SessionKeys() {}

        #endregion
    }
}

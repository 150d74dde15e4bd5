namespace Solnozo.Administrator.Common
{
    /// <summary>
    /// Holds only string constants, so the private constructor below keeps it from being created.
    /// Each code is a bracketed tag of the form "[ERR2=nnnnn]" in the 22000 range, and no two
    /// constants share a number. A new code should take the next free number below 22099, which is
    /// kept for the generic error.
    /// </summary>
    internal sealed class ErrorCodes2
    {
        #region Configuration codes
        /// <summary>
        /// Configurationerror
        /// </summary>
        public const string ERRORCODE2_CONFIGURATIONERROR = "[ERR2=22000]";
        #endregion

        #region Login codes

        /// <summary>
        /// Failed to login the Consumer
        /// </summary>
        public const string ERRORCODE2_LOGIN_CONSUMERLOGINFAILED = "[ERR2=22001]";

        #endregion

        #region Selectcategory codes

        /// <summary>
        /// Failed to displat categories and templates on the Selectcategory form
        /// </summary>
        public const string ERRORCODE2_SELECTCATEOGYRY_FAILEDTODISPLAYCATEGORIES = "[ERR2=22002]";

        /// <summary>
        /// Error on categorychanged event
        /// </summary>
        public const string ERRORCODE2_SELECTCATEOGYRY_CATEGORYCLICKEVENTERROR = "[ERR2=22003]";
        #endregion

        #region Showcategory code

        /// <summary>
        /// Error on Page_load
        /// </summary>
        public const string ERRORCODE2_SHOWCATEOGYRY_LOADERROR = "[ERR2=22004]";

        #endregion

        #region Editcategory codes

        /// <summary>
        /// Cannot find the category while trying to edit it.
        /// </summary>
        public const string ERRORCODE2_EDITCATEOGYRY_CANNOTFINDCATEGORY = "[ERR2=22005]";

        /// <summary>
        /// Error while loading Editcategory page.
        /// </summary>
        public const string ERRORCODE2_EDITCATEOGYRY_LOADERROR = "[ERR2=22006]";

        /// <summary>
        /// Error in reset category event.
        /// </summary>
        public const string ERRORCODE2_EDITCATEOGYRY_RESETCATEGORYERROR = "[ERR2=22007]";

        /// <summary>
        /// Error in save category event.
        /// </summary>
        public const string ERRORCODE2_EDITCATEOGYRY_SAVECATEGORYERROR = "[ERR2=22008]";

        #endregion

        #region ReadMore codes

        /// <summary>
        /// LoadError on readmore content.
        /// </summary>
        public const string ERRORCODE2_READMORE_LOADERROR = "[ERR2=22009]";

        /// <summary>
        /// Missing subscriptionID for link in readmore.
        /// </summary>
        public const string ERRORCODE2_READMORE_MISSINGSUBSCRIPTIONID = "[ERR2=22010]";

        /// <summary>
        /// Save link error in readmore.
        /// </summary>
        public const string ERRORCODE2_READMORE_SAVELINKERROR = "[ERR2=22011]";

        /// <summary>
        /// Update link error in readmore.
        /// </summary>
        public const string ERRORCODE2_READMORE_UPDATELINKERROR = "[ERR2=22012]";

        /// <summary>
        /// Delete link error in readmore.
        /// </summary>
        public const string ERRORCODE2_READMORE_DELETELINKERROR = "[ERR2=22013]";
        #endregion

        #region SelectFieldRelation codes

        /// <summary>
        /// Error loading the select field relation page.
        /// </summary>
        public const string ERRORCODE2_SELECTFIELDRELATION_LOADERROR = "[ERR2=22014]";
        #endregion

        #region SelectFieldRelation codes

        /// <summary>
        /// No field relations was found in the lookup registry.
        /// </summary>
        public const string ERRORCODE2_SELECTFIELDRELATION_NOFIELDRELATIONS = "[ERR2=22015]";
        #endregion

        #region ShowFieldRelation codes

        /// <summary>
        /// Error loading the show field relation page.
        /// </summary>
        public const string ERRORCODE2_SHOWFIELDRELATION_LOADERROR = "[ERR2=22016]";

        /// <summary>
        /// No field relation with the given name could be found.
        /// </summary>
        public const string ERRORCODE2_SHOWFIELDRELATION_NOFIELDRELATIONWITHGIVENNAMEFOUND = "[ERR2=22017]";

        /// <summary>
        /// The field relation has no key field.
        /// </summary>
        public const string ERRORCODE2_SHOWFIELDRELATION_FIELDRELATIONHASNOKEYFIELD = "[ERR2=22018]";

        /// <summary>
        /// The dependent field collection contains null elements.
        /// </summary>
        public const string ERRORCODE2_SHOWFIELDRELATION_DEPENDENTFIELDCOLLECTIONCONTAINSNULLS = "[ERR2=22019]";

        /// <summary>
        /// The dependent field has no field (external source or list).
        /// </summary>
        public const string ERRORCODE2_SHOWFIELDRELATION_DEPENDENTFIELDHASNOFIELD = "[ERR2=22020]";
        #endregion

        #region FieldRelationFetchXml codes
        /// <summary>
        /// Error fetching the field relation fetch xml.
        /// </summary>
        public const string ERRORCODE2_FIELDRELATIONFETCHXML_LOADERROR = "[ERR2=22021]";
        #endregion

        #region CreateItemControl codes

        /// <summary>
        /// Failed to create an integration item.
        /// </summary>
        public const string ERRORCODE2_CREATEITEMCONTROL_FAILEDTOCREATEINTEGRATIONITEM = "[ERR2=22022]";

        /// <summary>
        /// Failed to update an integration item.
        /// </summary>
        public const string ERRORCODE2_CREATEITEMCONTROL_FAILEDTOUPDATEINTEGRATIONITEM = "[ERR2=22023]";

        /// <summary>
        /// Failed to create an field relation fetch xml item.
        /// </summary>
        public const string ERRORCODE2_FIELDRELATIONFETCHXML_CREATEERROR = "[ERR2=22024]";
        #endregion

        #region ReturnUrlOnSubscription codes

        /// <summary>
        /// SubscriptionId cannot be null.
        /// </summary>
        public const string ERRORCODE2_RETURNURLONSUBSCRIPTION_MISSINGSUBSCRIPTIONID = "[ERR2=22025]";

        /// <summary>
        /// SubscriptionId load error.
        /// </summary>
        public const string ERRORCODE2_RETURNURLONSUBSCRIPTION_LOADERROR = "[ERR2=22026]";

        /// <summary>
        /// Save return url error
        /// </summary>
        public const string ERRORCODE2_RETURNURLONSUBSCRIPTION_SAVERETURNURLERROR = "[ERR2=22027]";
        #endregion

        #region EditConsumerProfile codes

        /// <summary>
        /// Missing consumerid Error
        /// </summary>
        public const string ERRORCODE2_EDITCONSUMERPROFILE_MISSINGCONSUMERID = "[ERR2=22028]";

        /// <summary>
        /// LoadError on EditConsumerProfile content.
        /// </summary>
        public const string ERRORCODE2_EDITCONSUMERPROFILE_LOADERROR = "[ERR2=22029]";

        /// <summary>
        /// Save error in EditConsumerProfile.
        /// </summary>
        public const string ERRORCODE2_EDITCONSUMERPROFILE_SAVERETURNURLERROR = "[ERR2=22030]";
        #endregion

        /// <summary>
        /// Generic error
        /// </summary>
        public const string ERRORCODE2_GENERIC = "[ERR2=22099]";

        #region Private constructor

        /// <summary>
        /// Private so the class, which only groups constants, can never be created. A private
        /// constructor still allows nested types to call it, which a static class would rule out.
        /// </summary>
        private ErrorCodes2() {}

        #endregion
    }
}

/*
 * Holds the page addresses the administrator's web forms use to send users from one page to
 * another, each as a string constant.
 */
namespace Solnozo.Administrator.Common
{
    internal static class PageUrls
    {
        /// <summary>
        /// ASP.NET resolves the leading "~/" to the application root, so these addresses work
        /// wherever the site is installed.
        /// </summary>
        public const string LOGIN = "~/LogIn.aspx";
        public const string SHOWFIELDRELATION = "~/ShowFieldRelation.aspx";
        public const string SELECTFIELDRELATION = "~/SelectFieldRelation.aspx";
        public const string MAIN = "~/Main.aspx";
        public const string READMORE = "~/ReadMore.aspx";
        public const string RETURNURLONSUBSCRIPTION = "~/ReturnUrlOnSubscription.aspx";
        public const string XSLPARAMSONSUBSCRIPTION = "~/XslParamsOnSubscription.aspx";
        public const string SECURITYLEVELONSUBSCRIPTION = "~/SecurityLevelOnSubscription.aspx";
        public const string DIFISIGNONSUBSCRIPTION = "DifiSignOnSubscription.aspx";
        public const string STARTSTOPSUBSCRIPTION = "~/StartStopSubscription.aspx";
    }
}

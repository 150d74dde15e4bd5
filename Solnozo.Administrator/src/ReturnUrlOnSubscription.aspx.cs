/*
 * Edits the three return URLs of one subscription. Page_Load checks the login, reads the
 * subscription ID from the query string into SessionData, and on the first request fills the three
 * text boxes from ConsumerService through LoadValues. The three server-side check handlers accept
 * a box's text only if it parses as an absolute URI. lnkBtnSave_Click saves the trimmed values
 * only when the page is valid, then redirects to the main page.
 */
using System;

using Solnozo.Administrator.Controls;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Solnozo.Administrator {
    /// <summary>
    /// Summary description for ReturnUrlOnSubscription.
    /// </summary>
    public class ReturnUrlOnSubscription : System.Web.UI.Page {
        protected eDocument.Consumer.Service.eDocumentDataSet eDocumentDataSet;
        protected Panel pnlHeading;
        protected Label lblTemplateName;
        protected Panel pnlMessage;
        protected Label lblMessage;
        protected Panel pnlContent;
        protected Label lblReturnUrlSend;
        protected TextBox txtReturnUrlSend;
        protected CustomValidator returnUrlSendValidator;
        protected Label lblReturnUrlAbort;
        protected TextBox txtReturnUrlAbort;
        protected CustomValidator returnUrlAbortValidator;
        protected Label lblReturnUrlSave;
        protected TextBox txtReturnUrlSave;
        protected CustomValidator returnUrlSaveValidator;
        protected LinkButton lnkBtnSave;
        private static global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(ReturnUrlOnSubscription).FullName);
                
        private string TemplateName {
            get { 
                return Request.QueryString["Name"];
            }
        }

        private string CategoryName 
        {
            get 
            { 
                return Request.QueryString["CategoryName"];
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lnkBtnSave.Click += new EventHandler(lnkBtnSave_Click);
            this.Load += new EventHandler(Page_Load);
        }
        #endregion
        
        /// <summary>
        /// The breadcrumb is rebuilt on every request. The subscription ID is checked before
        /// anything is stored, so an empty one leaves SessionData.SubscriptionID untouched, and the
        /// save handler, which runs later in the same postback, still uses the session's value.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            // Populer "breadcrumbs"...
            SessionData.CategoryName = CategoryName;
            Solnozo.Administrator.Controls.Breadcrumb.Reset();
            Solnozo.Administrator.Controls.Breadcrumb.Push(SessionData.CategoryName, null);
            Solnozo.Administrator.Controls.Breadcrumb.Push(TemplateName, null);
            Solnozo.Administrator.Controls.Breadcrumb.Push("Retur-URL", null);

            try {
                if(!SessionData.IsLoggedIn()) {
                    Response.Redirect("~/LogIn.aspx");
                }

                // A malformed query value makes the Guid constructor throw FormatException, which
                // the catch below turns into the generic error message.
                System.Guid subscriptionID = GetSubscriptionID();
                
                if(subscriptionID == System.Guid.Empty) {
                    log.Error("[ERR1=D100] [ERR2=22025] [ERR3=33000]");
                    lblMessage.Text = "Ugyldig forespørsel. Ingen abonnementsID i URL'en.";
                    return;
                }
                                
                lblTemplateName.Text = HttpUtility.HtmlEncode(TemplateName);                                    

                SessionData.SubscriptionID = subscriptionID;

                // Values are loaded only on the first request, so on a postback the user's edits
                // in the text boxes are not overwritten before the save handler reads them.
                if(!IsPostBack) { 
                    // Set focus to first input field
                    SetFocus(txtReturnUrlSend);			
                    LoadValues();
                }   
            } 
            catch (Exception x) {
                log.Error("[ERR1=D100] [ERR2=22026] [ERR3=33000] " + x.Message, x);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }

        /// <summary>
        /// Each of the three check handlers starts out valid and becomes invalid only when the Uri
        /// constructor throws UriFormatException. Empty text and relative paths fail because an
        /// absolute URI is required, and no scheme is added here, unlike SaveReadMoreLink on the
        /// read-more page.
        /// </summary>
        public void CheckSendUrl(object sender, ServerValidateEventArgs e) {
            e.IsValid = true;

            try {
                System.Uri uri = new System.Uri(txtReturnUrlSend.Text);
            }
            catch (UriFormatException) {
                e.IsValid = false;
            }
        }

        public void CheckAbortUrl(object sender, ServerValidateEventArgs e) {
            e.IsValid = true;

            try {
                System.Uri uri = new System.Uri(txtReturnUrlAbort.Text);
            }
            catch (UriFormatException) {
                e.IsValid = false;
            }
        }

        public void CheckSaveUrl(object sender, ServerValidateEventArgs e) {
            e.IsValid = true;

            try {
                System.Uri uri = new System.Uri(txtReturnUrlSave.Text);
            }
            catch (UriFormatException) {
                e.IsValid = false;
            }
        }


        /// <summary>
        /// Only the first ReturnUrlOnSubscription row is used. A null data set or an empty table
        /// leaves the text boxes as they are.
        /// </summary>
        private void LoadValues() {
            log.Debug("LoadValues() start");

            eDocument.Consumer.ConsumerService consumerservice = new eDocument.Consumer.ConsumerService();
            eDocument.Consumer.Service.eDocumentDataSet eDocumentDataSet = consumerservice.GetReturnUrlOnSubscriptionBySubscriptionID(SessionData.SubscriptionID);
            if(eDocumentDataSet != null && eDocumentDataSet.ReturnUrlOnSubscription.Count != 0) {
                txtReturnUrlSend.Text = eDocumentDataSet.ReturnUrlOnSubscription[0].SendUrl;
                txtReturnUrlAbort.Text = eDocumentDataSet.ReturnUrlOnSubscription[0].AbortUrl;

                txtReturnUrlSave.Text = eDocumentDataSet.ReturnUrlOnSubscription[0].SaveUrl;

            }
            log.Debug("LoadValues() end");
        }
                
        private Guid GetSubscriptionID() {
            Guid subscriptionID = System.Guid.Empty;

            if(Request.QueryString["SubscriptionID"] != null) {
                subscriptionID = new Guid(Request.QueryString["SubscriptionID"]);
            }

            return subscriptionID;
        }

        private void lnkBtnSave_Click(object sender, EventArgs e) {
            try {
                // Page.IsValid reflects the ServerValidate results from the validation that runs
                // before the click handler. The text is checked untrimmed but saved trimmed.
                if(Page.IsValid) {

                    eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
                    consumerService.UpdateReturnUrlOnSubscription(SessionData.SubscriptionID, txtReturnUrlSend.Text.Trim(), txtReturnUrlAbort.Text.Trim(), txtReturnUrlSave.Text.Trim());

                    log.Info("Saved UpdateReturnUrlOnSubscription. Consumer = " + SessionData.Consumer.Username + " SubscriptionID = " + SessionData.SubscriptionID);

                    // Go back to main page
                    Response.Redirect("~/Main.aspx", false);
                }
            }
            catch (Exception x) {
                // Save failures are logged at warning level and shown as a generic message, and
                // the user stays on the page.
                log.Warn("[ERR1=D100] [ERR2=22027] [ERR3=33000] " + x.Message, x);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }                       
		}
    }
}

/*
 * Lets a logged-in consumer set the security level required by one subscription, chosen from a
 * drop-down where "0" stands for no level stored. The subscription ID, template name and category
 * name come from the query string. The category name is copied into the session, and the ID is
 * remembered in SessionData for later round trips. Page_Load disables the list items valued 3 and
 * 4 unless the consumer has the ID-porten module, and lnkBtnSave_Click refuses those values in
 * that case. Otherwise it loads the subscription, applies the choice and saves it with the
 * consumer's credentials.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common.Logging;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Common;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
    public class SecurityLevelOnSubscription : System.Web.UI.Page
    {
        protected Panel pnlHeading;
        protected Label lblTemplateName;
        protected Panel pnlMessage;
        protected Label lblMessage;
        protected Panel pnlContent;
        protected Label lblSecurityLevel;
        protected DropDownList ddlSecurityLevel;
        protected LinkButton lnkBtnSave;

        private static readonly ILog log = LogManager.GetLogger(typeof (ReturnUrlOnSubscription).FullName);

        private string TemplateName
        {
            get { return Request.QueryString["Name"]; }
        }

        private string CategoryName
        {
            get
            {
                return Request.QueryString["CategoryName"];
            }
        }

        /// <summary>
        /// Not kept in view state; Page_Load recomputes it on every request, so it is set before
        /// the save handler, which runs after Load, reads it.
        /// </summary>
        protected bool IsIdportenProvided { get; set; }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #region Event handlers
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Stored before the breadcrumb so the trail's first entry is the category from this
            // request's query string.
            SessionData.CategoryName = CategoryName;
            Breadcrumb.Reset();
            Breadcrumb.Push(SessionData.CategoryName);
            Breadcrumb.Push(TemplateName);
            Breadcrumb.Push("Sikkerhetsnivå");

            try
            {
                if (!SessionData.IsLoggedIn())
                {
                    Response.Redirect("~/LogIn.aspx");
                }
                else
                {
                    Guid subscriptionID = GetSubscriptionID();
                    if (subscriptionID == Guid.Empty)
                    {
                        log.Error("[ERR1=D100] [ERR2=22025] [ERR3=33000]");
                        lblMessage.Text = "Ugyldig forespørsel. Ingen abonnementsID i URL'en.";
                        return;
                    }
                    // Encoded because the name comes straight from the query string.
                    lblTemplateName.Text = System.Web.HttpUtility.HtmlEncode(TemplateName);

                    //We keep track of the subscriptionID and categoryName for later roundtrips
                    SessionData.SubscriptionID = subscriptionID;

                    IsIdportenProvided = ModulHjelper.IdPortenAuthentication(SessionData.Consumer);
                    if (!IsIdportenProvided)
                    {
                        // Disabling is redone on every request through item attributes;
                        // FindByValue returns null if the list has no such item, and the exception
                        // that follows ends up in the catch below.
                        ddlSecurityLevel.Items.FindByValue("3").Attributes["disabled"] = "disabled";
                        ddlSecurityLevel.Items.FindByValue("4").Attributes["disabled"] = "disabled";
                    }

                    //First page load
                    if (!IsPostBack)
                    {
                        SetFocus(ddlSecurityLevel);
                        LoadValues();
                    }
                }
            }
            catch(Exception err)
            {
                log.Error("[ERR1=D100] [ERR2=22026] [ERR3=33000] " + err.Message, err);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }

        private void LoadValues()
        {
            ConsumerService consumerService = new ConsumerService();
            eDocumentDataSet.SubscriptionRow subscription = consumerService.GetSubscription(GetSubscriptionID());

            // A null level is shown as "0"; a stored level of 2, for example, selects the item
            // valued "2", and a level with no matching item makes SelectedValue throw.
            if (subscription.IsSecurityLevelNull()) ddlSecurityLevel.SelectedValue = "0";
            else ddlSecurityLevel.SelectedValue = subscription.SecurityLevel.ToString(CultureInfo.InvariantCulture);
        }

        private Guid GetSubscriptionID()
        {
            Guid subscriptionID = Guid.Empty;
            if (Request.QueryString["SubscriptionID"] != null)
            {
                subscriptionID = new Guid(Request.QueryString["SubscriptionID"]);
            }
            return subscriptionID;
        }

        #endregion

        #region Web Form Designer generated code
        protected eDocumentDataSet eDocumentDataSet;
        protected void lnkBtnSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Levels 3 and 4 are disabled in the list without ID-porten; a posted 3 or 4 is refused here too.
                if (!IsIdportenProvided && (ddlSecurityLevel.SelectedValue == "3" || ddlSecurityLevel.SelectedValue == "4"))
                {
                    lblMessage.Text = "Sikkerhetsnivå 3 og 4 krever innlogging med ID-porten.";
                    return;
                }

                ConsumerService consumerService = new ConsumerService();
                eDocumentDataSet.SubscriptionRow subscription = consumerService.GetSubscription(GetSubscriptionID());

                // "0" is the reverse mapping of LoadValues: it clears the level back to null
                // instead of storing zero.
                if (ddlSecurityLevel.SelectedValue == "0") subscription.SetSecurityLevelNull();
                else subscription.SecurityLevel = Convert.ToInt32(ddlSecurityLevel.SelectedValue);

                // The row is fetched again on each save, and only its security level is changed
                // before it is sent back.
                consumerService.UpdateSubscription(SessionData.Consumer.Username, SessionData.Consumer.Password, subscription);
                Response.Redirect("~/Main.aspx", false);
            }
            catch (Exception err)
            {
                log.Warn(err.Message, err);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere: " + err.Message;
            }
        }
        #endregion
    }
}

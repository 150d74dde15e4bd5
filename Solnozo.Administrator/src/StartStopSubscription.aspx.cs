/*
 * Lets a logged-in consumer switch one subscription on or off and limit it to an optional start
 * and stop date. Page_Load reads the subscription ID from the query string and stores it in
 * SessionData. On first load, LoadValues fetches the subscription by that stored ID to fill the
 * check box and date boxes. btnSave_OnClick refetches the subscription and checks each entered
 * date against the subscription's own FromDate and ToDate. It saves with the consumer's
 * credentials only when every check passed. The check box enables or disables both date boxes.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common.Logging;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Common;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
	public class StartStopSubscription : System.Web.UI.Page
	{
        protected eDocumentDataSet eDocumentDataSet;
        protected Panel pnlHeading;
        protected Label lblTemplateName;
        protected Panel pnlMessage;
        protected Label lblMessage;
        protected Panel pnlContent;
        protected CheckBox chkEnabled;
        protected TextBox txtStart;
        protected Label lblStart;
        protected TextBox txtStopp;
        protected Label lblStopp;
        protected Button btnSave;
        protected Label lblSuccess;

        private static readonly ILog log = LogManager.GetLogger(typeof(ReturnUrlOnSubscription).FullName);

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

        protected void Page_Load(object sender, System.EventArgs e)
		{
            SessionData.CategoryName = CategoryName;
            Breadcrumb.Reset();
            Breadcrumb.Push(SessionData.CategoryName);
            Breadcrumb.Push(TemplateName);
			Breadcrumb.Push("Publisér");
		
			try
			{
				if (!SessionData.IsLoggedIn())
				{
					Response.Redirect("~/LogIn.aspx");
				}
				else
				{
					//Vi henter iden til et abonnement
					Guid subscriptionID = GetSubscriptionID();
                    // A missing SubscriptionID yields Guid.Empty and stops the page with a
                    // message; a malformed one makes GetSubscriptionID throw, which the catch
                    // below reports.
                    if (subscriptionID == Guid.Empty)
					{
						log.Error("[ERR1=D100] [ERR2=22025] [ERR3=33000]");
						lblMessage.Text = "Ugyldig forespørsel. Ingen abonnementsID i URL'en.";
						return;
					}
					lblTemplateName.Text = System.Web.HttpUtility.HtmlEncode(TemplateName);
				    
                    // LoadValues and btnSave_OnClick read the ID from here, so it must be set
                    // before LoadValues runs.
                    SessionData.SubscriptionID = subscriptionID;

					//First page load
					if (!IsPostBack)
					{
                        SetFocus(txtStart);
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
            log.Debug("LoadValues() start");

            //We find the current subscription and populate the contorls.
            ConsumerService consumerService = new ConsumerService();
            eDocumentDataSet.SubscriptionRow subscription = consumerService.GetSubscription(SessionData.SubscriptionID);
            if (subscription != null)
            {
                chkEnabled.Checked = subscription.IsConsumerIsActiveNull() || subscription.ConsumerIsActive;
                // Called directly so the date boxes' enabled state matches the restored check box
                // on first load.
                chkEnabled_OnCheckedChanged(null, null);

                if (!subscription.IsConsumerFromDateNull())
                    txtStart.Text = subscription.ConsumerFromDate.ToShortDateString();

                if (!subscription.IsConsumerToDateNull())
                    txtStopp.Text = subscription.ConsumerToDate.ToShortDateString();

                if (chkEnabled.Checked)
                    txtStopp.Enabled = txtStart.Enabled = true; 
            }
            else
            {
                lblMessage.Text = "No subscription";
                btnSave.Enabled = false;
            }

            log.Debug("LoadValues() end");
        }

		protected void btnSave_OnClick(object sender, System.EventArgs e)
		{
			//We find the current subscription and populate the contorls.
			ConsumerService consumerService = new ConsumerService();
            eDocumentDataSet.SubscriptionRow subscription = consumerService.GetSubscription(SessionData.SubscriptionID);
			// Each date check can clear this flag; the row is still updated in memory, but
			// UpdateSubscription is called only while the flag stays true.
			bool canSave = true;
			try
			{
                if (subscription != null)
				{
					// An empty or whitespace-only box clears the consumer start date, removing
					// that limit.
					if (string.IsNullOrWhiteSpace(txtStart.Text)) subscription.SetConsumerFromDateNull();
					else
					{
						try
						{
							DateTime newStart = System.Convert.ToDateTime(txtStart.Text);
                            // The start may not precede the subscription's own FromDate; e.g. with
                            // FromDate on day 10, a start on day 5 sets the error text and blocks
                            // saving, while a start on day 10 passes.
                            if (!subscription.IsFromDateNull() && newStart < subscription.FromDate)
							{
                                lblStart.Text = "Start dato må være etter " + subscription.FromDate.ToShortDateString();
                                canSave = false;
							}
							else
							{
								lblStart.Text = String.Empty;
							}
							// Assigned even when refused above; the row is then not saved, and the
							// next save fetches a fresh copy.
							subscription.ConsumerFromDate = newStart;
						}
						catch(Exception)
						{
							lblStart.Text = "Ugyldig format. Må være DD.MM.YYYY";
							canSave = false;
						}
					}
					if (string.IsNullOrWhiteSpace(txtStopp.Text)) subscription.SetConsumerToDateNull();
					else
					{
						try
						{
							DateTime newStopp = System.Convert.ToDateTime(txtStopp.Text);
                            // Mirror of the start rule: the stop date may not fall after the
                            // subscription's ToDate, and an equal date passes.
                            if (!subscription.IsToDateNull() && newStopp > subscription.ToDate)
							{
								lblStopp.Text = "Stopp dato må være før " + subscription.ToDate.ToShortDateString();
								canSave = false;
							}
							else
							{
								lblStopp.Text = String.Empty;
							}
							subscription.ConsumerToDate = newStopp;
						}
						catch(Exception)
						{
							lblStopp.Text = "Ugyldig format. Må være DD.MM.YYYY";
							canSave = false;
						}
					}
					// The active flag is applied in every case, but like the dates it reaches the
					// server only when canSave is true.
					subscription.ConsumerIsActive = chkEnabled.Checked;
					if (canSave)
					{
                        consumerService.UpdateSubscription(SessionData.Consumer.Username, SessionData.Consumer.Password, subscription);
						Response.Redirect("~/Main.aspx", false);
					}
				}
			}
			catch(Exception err)
			{
				lblMessage.Text = err.Message;
			}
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

		/// <summary>
		/// Called both as the check box's event handler and directly from LoadValues with null
		/// arguments, which it does not use.
		/// </summary>
		protected void chkEnabled_OnCheckedChanged(object sender, EventArgs e)
		{
			//Update dates
			txtStopp.Enabled = txtStart.Enabled = chkEnabled.Checked;
		}
	}
}

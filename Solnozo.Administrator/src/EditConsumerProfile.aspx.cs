/*
 * Edits the three return URLs (send, abort, save) stored for the logged-in consumer. Page_Load
 * checks the login and the consumer ID held in session. On first load it fills the boxes from the
 * first ReturnUrlOnConsumer row the service returns. Three server-side validators require each box
 * to be accepted by the Uri constructor. lnkBtnSave_Click saves the trimmed values only when all
 * three validators pass, then returns to Main.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common.Logging;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
	public class EditConsumerProfile : System.Web.UI.Page
	{
		#region Web Form Designer generated code
        private static readonly ILog log = LogManager.GetLogger(typeof(EditConsumerProfile).FullName);
		protected eDocumentDataSet eDocumentDataSet;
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

		protected override void OnInit(EventArgs e)
		{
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
		private void InitializeComponent()
		{    
			this.lnkBtnSave.Click += new System.EventHandler(this.lnkBtnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Eventhandlers

		protected void Page_Load(object sender, EventArgs e)
		{
            Breadcrumb.Reset();
			Breadcrumb.Push("Profil");

			try
			{
				if (!SessionData.IsLoggedIn())
				{
					Response.Redirect("~/LogIn.aspx");
				}
				else
				{
					Guid consumerID = SessionData.Consumer.ConsumerID;
					// An empty ID in the session stops the page with a message before any service
					// call is made with it.
					if (consumerID == Guid.Empty)
					{
						log.Error("[ERR1=D100] [ERR2=22028] [ERR3=33000]");
						lblMessage.Text = "Ugyldig forespørsel. Ingen ConsumerID i URL'en.";
						return;
					}

					//First page load
					if (!IsPostBack)
					{
                        SetFocus(txtReturnUrlSend);
                        LoadValues();
					}
				}
			}
			catch(Exception err)
			{
				log.Error("[ERR1=D100] [ERR2=22029] [ERR3=33000] " + err.Message, err);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}
		
		public void CheckSendUrl(Object sender, ServerValidateEventArgs e)
		{
			e.IsValid = true;
			try
			{
				Uri uri = new Uri(txtReturnUrlSend.Text);
			}
			catch(UriFormatException)
			{
				e.IsValid = false;
			}
		}

		public void CheckAbortUrl(Object sender, ServerValidateEventArgs e)
		{
			// Same rule as CheckSendUrl, applied to the abort URL box.
			e.IsValid = true;
			try
			{
				Uri uri = new Uri(txtReturnUrlAbort.Text);
			}
			catch(UriFormatException)
			{
				e.IsValid = false;
			}
		}

		public void CheckSaveUrl(Object sender, ServerValidateEventArgs e)
		{
			// Same rule as CheckSendUrl, applied to the save URL box.
			e.IsValid = true;
			try
			{
				Uri uri = new Uri(txtReturnUrlSave.Text);
			}
			catch(UriFormatException)
			{
				e.IsValid = false;
			}
		}

		#endregion

		#region Members

		private void LoadValues()
		{
			log.Debug("LoadValues() start");

			//We find the current ReturnUrlOnConsumer row and populate the contorls.
			ConsumerService consumerService = new ConsumerService();
            eDocumentDataSet returnUrlOnConsumers = consumerService.GetReturnUrlOnConsumerByConsumerID(SessionData.Consumer.ConsumerID);
			// Only the first row is used; with no data set or no rows the boxes stay as rendered.
			if (returnUrlOnConsumers != null && returnUrlOnConsumers.ReturnUrlOnConsumer.Count != 0)
			{
				txtReturnUrlSend.Text = returnUrlOnConsumers.ReturnUrlOnConsumer[0].SendUrl;
				txtReturnUrlAbort.Text = returnUrlOnConsumers.ReturnUrlOnConsumer[0].AbortUrl;
				txtReturnUrlSave.Text = returnUrlOnConsumers.ReturnUrlOnConsumer[0].SaveUrl;
			}
			
			log.Debug("LoadValues() end");
		}

		private Guid GetConsumerID()
		{
			Guid consumerID = Guid.Empty;
			if (Request.QueryString["ConsumerID"] != null)
			{
				consumerID = new Guid(Request.QueryString["ConsumerID"]);
			}
			return consumerID;
		}

		private void lnkBtnSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				// IsValid reflects the three URL validators; when any fails nothing is saved and
				// the page simply re-renders.
				if (this.Page.IsValid)
				{
					ConsumerService consumerService = new ConsumerService();
                    // Values are trimmed before saving, while the validators checked the untrimmed
                    // text.
                    consumerService.UpdateReturnUrlOnConsumer(SessionData.Consumer.ConsumerID, txtReturnUrlSend.Text.Trim(), txtReturnUrlAbort.Text.Trim(), txtReturnUrlSave.Text.Trim());
					log.Info("Saved UpdateReturnUrlOnConsumer. Consumer = " + SessionData.Consumer.Username);

					Response.Redirect("~/Main.aspx", false);
				}
			}
			catch(Exception err)
			{
				log.Warn("[ERR1=D100] [ERR2=22030] [ERR3=33000] " + err.Message, err);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}

		#endregion
	}
}

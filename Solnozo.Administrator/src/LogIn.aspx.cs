/*
 * Login form that authenticates the username and password through the consumer service. On success
 * it stores the consumer in the session and redirects to the main page; on failure it logs the
 * username and shows a message. A user who is already logged in is sent to the logout page on the
 * first request.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Common.Logging;

using eDocument.Consumer;
using eDocument.Consumer.Service;

using eDocument.Core.Services;
using eDocument.Core.Services.Service;

namespace Solnozo.Administrator
{
	/// <summary>
	/// Summary description for LogIn.
	/// </summary>
	public class LogIn : System.Web.UI.Page
	{
		private ILog log = LogManager.GetLogger(typeof(LogIn).FullName);

		protected System.Web.UI.WebControls.Button btn;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtUsername;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.Button btnOK;
		protected System.Web.UI.WebControls.Label lblLoginException;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Only the first GET is redirected; LogOut clears the session and sends the user back
			// here to log in again.
			if( !IsPostBack && SessionData.IsLoggedIn() )
				Response.Redirect( "~/LogOut.aspx", false );
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion

		protected void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				lblLoginException.Text = string.Empty;

				Guid consumerID = Guid.Empty;

				ConsumerService consumerService = new ConsumerService();

				// The service signals a failed login by returning Guid.Empty.
				consumerID = consumerService.AuthenticateConsumer( txtUsername.Text, txtPassword.Text );
				if( consumerID == Guid.Empty )
				{
					// Could NOT authenticate consumer
					log.Warn("[ERR1=D100] [ERR2=22001] [ERR3=33003] Login failed for username = ["
										+ txtUsername.Text + "]");
					lblLoginException.Text = "Ugyldig brukernavn/passord. Glemt brukernavn/passord? Kontakt support@kundestotte.example.";
				}
				else
				{
					// The master page treats a non-null SessionData.Consumer as logged in, so this
					// assignment is what marks the session as authenticated.
					SessionData.Consumer = eDocument.Core.Services.CoreService.Default.GetConsumerContext(consumerID).ConsumerContext.Consumer;
					log.Info("Login success for username = [" + txtUsername.Text
										+ "]. ConsumerID = [" + consumerID + "]. Redirecting consumer to ~/Main.aspx");
					// Passing false lets the request finish without a ThreadAbortException, so the
					// catch block below is not reached by the redirect.
					Response.Redirect( "~/Main.aspx", false );
				}
			}
			catch( Exception exc )
			{
				// Logged at error level, unlike the warning for bad credentials, because this is
				// an unexpected failure and not a rejected login.
				log.Error("[ERR1=D100] [ERR2=22001] [ERR3=33000] " + exc.Message, exc);
				lblLoginException.Text = "En feil oppstod. Vennligst forsøk igjen senere.";
			}
		}
	}
}

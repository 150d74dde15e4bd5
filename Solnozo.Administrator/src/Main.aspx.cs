/*
 * Landing page after login: it checks the login, resets the breadcrumb and lists the consumer's
 * template categories. The category data set is fetched from the consumer service on the first
 * visit in a session and reused from the session afterwards. Any failure is logged and shown as a
 * red message.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Common.Logging;

using eDocument.Consumer;
using eDocument.Consumer.Service;

using Solnozo.Administrator.Common;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
	/// <summary>
	/// Summary description for Main.
	/// </summary>
	public class Main : System.Web.UI.Page
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(Main).FullName);

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Panel pnlBreadCrumb;
		protected Solnozo.Administrator.Controls.Breadcrumb breadcrumb1;
		protected System.Web.UI.WebControls.Panel pnlHeading;
		protected System.Web.UI.WebControls.Panel pnlMessage;
		protected System.Web.UI.WebControls.Panel pnlContent;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Reset on every load, so the trail starts at this page.
			Breadcrumb.Reset();
			try
			{
				// Check to see if user is logged in
				if( !SessionData.IsLoggedIn() )
				{
					// Passing false does not stop the request, which is why the page logic sits in
					// the else branch.
					Response.Redirect( "~/LogIn.aspx", false );
				}
				else
				{
					log.Debug("Page_Load() start");
					ClearMessage();
					LoadCategories();
					log.Debug("Page_Load() end");
				}
			}
			catch( Exception exc )
			{
				log.Error("[ERR1=D100] [ERR2=22004] [ERR3=33000] " + exc.Message, exc);
				SetError("En feil oppstod. Vennligst forsøk igjen senere.");
			}
		}

		private void ClearMessage()
		{
			pnlMessage.Controls.Clear();
		}

		/// <summary>
		/// Clearing first means only one message is shown at a time.
		/// </summary>
		private void SetError( string message )
		{
			ClearMessage();
			pnlMessage.ForeColor = Color.Red;
			pnlMessage.Controls.Add( new LiteralControl( message ) );
		}

		private void LoadCategories()
		{
			// Cleared so the list is not added twice when the page handles a postback.
			pnlContent.Controls.Clear();
			ConsumerService consumerService = new ConsumerService();

			eDocumentDataSet eDocumentTemplateCategories = null;

			// Changes made elsewhere appear here only once SessionData.CategoriesTemplatesDataSet
			// is set to null or replaced.
			if( SessionData.CategoriesTemplatesDataSet == null )
			{
				log.Debug("SessionData.CategoriesTemplatesDataSet == null, Retrieving DataSet from server.");
				// Retrieve Categories (incl. those set to disabled) from Web Service and add to session.
				eDocumentTemplateCategories = consumerService.GetEDocumentTemplateCategoriesAndTemplates(SessionData.Consumer.ConsumerID, false);
				log.Debug("DataSet retrieved. Adding to session.");
				SessionData.CategoriesTemplatesDataSet = eDocumentTemplateCategories;
			}
			else
			{
				// Get Categories from session
				eDocumentTemplateCategories = SessionData.CategoriesTemplatesDataSet;
				log.Debug("SessionData.CategoriesTemplatesDataSet != null, Using DataSet in session.");
			}

			// With no categories, a plain text notice is shown instead of the list.
			if( eDocumentTemplateCategories.eDocumentTemplateCategory.Count != 0 )
			{
				log.Debug("Found categories for consumer = " + SessionData.Consumer.Username + ": "
									+ eDocumentTemplateCategories.eDocumentTemplateCategory.Count);

				// The whole data set, templates included, is passed to the list control.
				CategoryList categoryList = new CategoryList(eDocumentTemplateCategories);
				pnlContent.Controls.Add( categoryList );
			}
			else
			{
				log.Debug("No categories for consumer = " + SessionData.Consumer.Username);
				pnlContent.Controls.Add( new LiteralControl( "Ingen kategorier" ) );
			}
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
	}
}

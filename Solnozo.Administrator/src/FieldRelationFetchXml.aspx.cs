using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Common.Logging;

using eDocument.Consumer;
using eDocument.Consumer.Service;

using Solnozo.Administrator;
using Solnozo.Administrator.Controls;
using Solnozo.Administrator.Controls.FieldRelation;
using Solnozo.Administrator.Controls.FieldRelation.XmlAdapter;

namespace Solnozo.Administrator
{
	public class FieldRelationFetchXml : System.Web.UI.Page
	{
		private ILog log = LogManager.GetLogger(typeof(FieldRelationFetchXml).FullName);

		protected System.Web.UI.WebControls.Panel pnlBreadCrumb;

		AdapterList list;
		protected System.Web.UI.WebControls.Panel pnlHeading;
		protected System.Web.UI.WebControls.Label lblTemplateName;
		protected System.Web.UI.WebControls.Panel pnlMessage;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected System.Web.UI.WebControls.Panel pnlContent;
		protected System.Web.UI.WebControls.Panel pnlItems;
	
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Breadcrumb.Push("Importere fra XML", Request.Url.OriginalString);

			try
			{
				// Check to see if user is logged in
				if( !SessionData.IsLoggedIn() )
				{
					Response.Redirect( "~/LogIn.aspx", false );
				}
				else
				{
					lblMessage.Text = string.Empty;
					lblTemplateName.Text = HttpUtility.HtmlEncode(SessionData.eDocumentTemplateName);
	
					SetupCreatePanel();
					EnsureAdapters(false);
					SetupListPanel();
				}
			}
			catch( Exception exc )
			{
				log.Error("[ERR1=D100] [ERR2=22021] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "] " + exc.Message, exc);
				lblMessage.Text = "En feil oppstod. Vennligst forsøk igjen senere.";
			}
		}

		private void SetupCreatePanel()
		{
			CreateAdapter createAdapter = new CreateAdapter();
			createAdapter.ItemEvent += new Solnozo.Administrator.Controls.FieldRelation.ItemEventHandler(createAdapter_ItemEvent);
			createAdapter.ItemCreated +=new EventHandler(createItem_ItemCreated);
			pnlContent.Controls.Add(createAdapter);
		}

	
		private void SetupListPanel()
		{
			pnlItems.Controls.Clear();
			list = new AdapterList();
			list.ItemUpdated +=new EventHandler(list_ItemUpdated);
			list.ItemDeleted +=new EventHandler(list_ItemDeleted);
			pnlItems.Controls.Add(list);
		}
	
		private bool EnsureAdapters(bool ignoreIsPostBack)
		{
			if( ignoreIsPostBack || !IsPostBack )
			{
				ConsumerService consumerService = new ConsumerService();
				XmlAdapter[] adapters = consumerService.GetXmlAdaptersBySubscriptionIDAndFieldRelationName(SessionData.SubscriptionID, SessionData.FieldRelation.Name);
			
				SessionData.XmlAdapters = new ArrayList(adapters);
			}
			return true;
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


		private void createAdapter_ItemEvent(object sender, Solnozo.Administrator.Controls.FieldRelation.ItemEventArgs e)
		{
			if( e.IsSuccess )
			{
				lblMessage.ForeColor = Color.Green;
			}
			else
			{
				lblMessage.ForeColor = Color.Red;
			}
			lblMessage.Text = e.Message;
		}

		private void createItem_ItemCreated( object sender, EventArgs e )
		{
			// Ensure that adapters have been updated in session (which we assume to have happened in createAdapter_ItemEvent())
			EnsureAdapters(true);

			// Force update of adapter list
			list.Update();
		}

		private void list_ItemUpdated( object sender, EventArgs e )
		{
			// Ensure that adapters have been updated in session (which we assume to have happened in updateAdapter_ItemEvent())
			EnsureAdapters(true);
			
			// Force update of adapter list
			list.Update();
		}

		private void list_ItemDeleted( object sender, EventArgs e )
		{
			// Ensure that adapters have been updated in session (which we assume to have happened in deleteAdapter_ItemEvent())
			EnsureAdapters(true);
			
			// Force update of adapter list
			list.Update();
		}
	}
}

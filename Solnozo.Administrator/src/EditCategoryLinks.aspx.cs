/*
 * Lets a logged-in consumer manage their own links for one category, whose ID comes from the
 * CategoryID query-string value. Page_Load checks the login, builds the breadcrumb and sets input
 * focus, and binds the grid only on the first request. The save button and the grid's edit,
 * cancel, update and delete commands each call the consumer service and then rebind the grid
 * through LoadGrid, so the list always reflects the service's current data. Two server-side
 * validators accept a URL only when it parses as an absolute System.Uri.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Common.Logging;

using eDocument.Consumer;
using eDocument.Consumer.Service;

using Solnozo.Administrator.Common;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
	public class EditCategoryLinks : System.Web.UI.Page
	{
		/// <summary>
		/// Logger named after the full type name, so its output can be filtered per page.
		/// </summary>
		private ILog log = LogManager.GetLogger(typeof(EditCategoryLinks).FullName);

		protected System.Web.UI.WebControls.Panel pnlBreadCrumb;
		protected System.Web.UI.WebControls.Panel pnlHeading;
		protected System.Web.UI.WebControls.Panel pnlMessage;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected System.Web.UI.WebControls.Panel pnlContent;
		protected System.Web.UI.WebControls.Label lblLinkName;
		protected System.Web.UI.WebControls.TextBox txtLinkName;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.Label lblUrl;
		protected System.Web.UI.WebControls.TextBox txtUrl;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
		protected System.Web.UI.WebControls.CustomValidator urlValidator;
		protected System.Web.UI.WebControls.Label lblTarget_blank;
		protected System.Web.UI.WebControls.CheckBox chkTarget_blank;
		protected System.Web.UI.WebControls.Label lblLinkType;
		protected System.Web.UI.WebControls.DropDownList ddlLinkType;
		protected System.Web.UI.WebControls.TextBox txtComment;
		protected System.Web.UI.WebControls.LinkButton lnkBtnSave;
		protected System.Web.UI.WebControls.Panel pnlDgMessage;
		protected System.Web.UI.WebControls.Label lblDgMessage;
		protected System.Web.UI.WebControls.DataGrid dgLinks;

		/// <summary>
		/// new Guid throws ArgumentNullException when CategoryID is absent from the query string
		/// and FormatException when it is not a valid GUID.
		/// </summary>
		private Guid CategoryID
		{
			get 
			{
				return new Guid( Request.QueryString["CategoryID"] );
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Resetting first means the trail is always the category name followed by this page,
			// whatever was pushed on earlier pages; both entries are pushed without a link.
			Breadcrumb.Reset();
			Breadcrumb.Push( SessionData.CategoryName, null );
			Breadcrumb.Push( "Rediger egne linker", null );
			try
			{
				// Check to see if user is logged in
				if( !SessionData.IsLoggedIn() )
				{
					Response.Redirect( "~/LogIn.aspx" );
				}
				else
				{
					log.Debug("Page_Load() start");
					// Registered on every request, postbacks included, so the cursor returns to
					// the link-name box after each save or grid command.
					SetFocus(txtLinkName);

					// Cleared on each request so the label shows only this request's outcome, not
					// a message restored from view state.
					lblMessage.Text = string.Empty;

					// Postbacks do not rebind here; the grid keeps its rows from view state, and
					// each event handler calls LoadGrid itself after changing data.
					if( !IsPostBack )
					{
						LoadValues();
					}

					log.Debug("Page_Load() end");
				}
			}
			// The redirect's ThreadAbortException ends the request; it is not caught here.
			catch( Exception exc ) when ( !(exc is System.Threading.ThreadAbortException) )
			{
				log.Warn("[ERR1=D100] [ERR2=22006] [ERR3=33000] " + exc.Message, exc);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}

		private void LoadValues()
		{
			LoadGrid();
		}

		/// <summary>
		/// Uses a fixed script key, and RegisterStartupScript ignores a second registration under
		/// the same key, so only the first focus request per page is rendered.
		/// </summary>
		private void SetFocus( WebControl webcontrol )
		{
			string functionFocus = JavaScriptRepository.SetControlFocus( webcontrol.ClientID );
			this.Page.RegisterStartupScript("____SolnozoFocus", functionFocus );
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the grid's command handlers are attached
		/// before any postback events are raised.
		/// </summary>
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
			this.dgLinks.CancelCommand += new DataGridCommandEventHandler(this.dgLinks_CancelCommand);
			this.dgLinks.EditCommand += new DataGridCommandEventHandler(this.dgLinks_EditCommand);
			this.dgLinks.UpdateCommand += new DataGridCommandEventHandler(this.dgLinks_UpdateCommand);
		}
		#endregion

		/// <summary>
		/// The Uri(string) constructor accepts only absolute URIs: text with a scheme passes, while
		/// a bare host name or an empty box throws UriFormatException and marks the field invalid.
		/// </summary>
		public void CheckUrl(Object sender, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			e.IsValid = true;
			try
			{
				// Use constructor to validate
				Uri u = new Uri(txtUrl.Text);
			}
			catch(UriFormatException)
			{
				e.IsValid = false;
			}
		}

		/// <summary>
		/// Used inside the grid's edit row, so it checks e.Value, the text of the control this
		/// validator is attached to, rather than the txtUrl box.
		/// </summary>
		public void CheckUrlOnUpdate(Object sender, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			// Validate e.Value here

			e.IsValid = true;
			try
			{
				// Use constructor to validate
				Uri u = new Uri(e.Value);
			}
			catch(UriFormatException)
			{
				e.IsValid = false;
			}
		}

		protected void lnkBtnSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Proceeds only if every validator on the page has passed, including CheckUrl.
				if (this.Page.IsValid)
				{
					ConsumerService consumerService = new ConsumerService();
			
					KommuneSkjema kommuneSkjema = new KommuneSkjema();
	
					kommuneSkjema.Binary = null;
					kommuneSkjema.Comment = txtComment.Text;
					kommuneSkjema.ConsumerID = SessionData.Consumer.ConsumerID;
					kommuneSkjema.CreatedOn = DateTime.Now;
					kommuneSkjema.eDocumentTemplateCategoryID = new Guid(Request.QueryString["CategoryID"]);
					kommuneSkjema.FileType = ddlLinkType.SelectedValue;
					// A fresh ID on each click means every save creates a distinct record rather
					// than overwriting an existing one.
					kommuneSkjema.KommuneSkjemaID = Guid.NewGuid();
					kommuneSkjema.Name = txtLinkName.Text;
					kommuneSkjema.OpenInNewWindow = chkTarget_blank.Checked;
					kommuneSkjema.URL = txtUrl.Text;
					
					//save
					consumerService.UpdateKommuneSkjema(kommuneSkjema);
					LoadGrid();
				}
			}
			catch( Exception exc )
			{
				log.Warn("[ERR1=D100] [ERR2=22008] [ERR3=33000] " + exc.Message, exc);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}

		/// <summary>
		/// Shows message in green.
		/// </summary>
		private void SetMessage( string message )
		{
			lblMessage.ForeColor = Color.Green;
			lblMessage.Text = message;
		}
		
		public void lnkDelete_Click(Object sender, CommandEventArgs e)
		{
			// CommandArgument carries the record's ID as a string, set in the grid's markup.
			Guid kommuneSkjemaID = new Guid( (string)e.CommandArgument );

			ConsumerService consumerService = new ConsumerService();
			consumerService.DeleteKommuneSkjema(kommuneSkjemaID);
			LoadGrid();
		}

		/// <summary>
		/// Fetches this consumer's records for the category, binds them sorted by Name, clears the
		/// grid message and hides the grid when there are no records.
		/// </summary>
		private void LoadGrid()
		{
			ConsumerService consumerService = new ConsumerService();
			DataSet kommuneDataset = consumerService.GetKommuneSkjemaByConsumerIDAndCategoryID(SessionData.Consumer.ConsumerID,new Guid(Request.QueryString["CategoryID"]));

			// A null filter selects every row; the sort expression "Name" orders the returned
			// DataRow array by name, ascending.
			dgLinks.DataSource = kommuneDataset.Tables["KommuneSkjema"].Select(null, "Name");
			dgLinks.DataBind();

			lblDgMessage.Text = string.Empty;


			// Asks the service again and shows the grid only when at least one record exists.
			if (consumerService.GetKommuneSkjemaByConsumerIDAndCategoryID(SessionData.Consumer.ConsumerID,new Guid(Request.QueryString["CategoryID"])).KommuneSkjema.Count != 0)
				dgLinks.Visible = true;
			else
				dgLinks.Visible = false;
		}

		public void dgLinks_CancelCommand(Object sender, DataGridCommandEventArgs e)
		{
			// An index of -1 leaves edit mode; rebinding is needed for the rows to render with
			// their normal template again.
			dgLinks.EditItemIndex = -1;
			LoadGrid();
		}

		public void dgLinks_EditCommand(Object sender, DataGridCommandEventArgs e)
		{
			// The clicked row's index becomes the edit row, and rebinding renders that row with
			// its edit template.
			dgLinks.EditItemIndex = e.Item.ItemIndex;
			LoadGrid();
		}

		public void dgLinks_UpdateCommand(Object sender, DataGridCommandEventArgs e)
		{
			try
			{
				if (this.Page.IsValid)
				{
					KommuneSkjema kommuneSkjema = new KommuneSkjema();

					kommuneSkjema.Comment = ((TextBox)e.Item.FindControl("dgTxtComment")).Text;
					kommuneSkjema.FileType = ((DropDownList)e.Item.FindControl("dgDdlLinkType")).SelectedItem.Value;
					// DataKeys is indexed by the same row index as the grid item, so it yields the
					// key of the row being edited.
					kommuneSkjema.KommuneSkjemaID = new Guid( dgLinks.DataKeys[e.Item.ItemIndex].ToString() );
					kommuneSkjema.Name = ((TextBox)e.Item.FindControl("dgTxtLinkName")).Text;
					kommuneSkjema.OpenInNewWindow = ((CheckBox)e.Item.FindControl("dgChkTarget_blank")).Checked;
					kommuneSkjema.URL = ((System.Web.UI.WebControls.TextBox)e.Item.FindControl("dgTxtUrl")).Text;

					ConsumerService consumerService = new ConsumerService();

					consumerService.UpdateKommuneSkjema(kommuneSkjema);
	
					// Leaves edit mode before rebinding, so the updated row is shown read-only.
					dgLinks.EditItemIndex = -1;
					LoadGrid();
				}
			}
			catch( Exception exc )
			{
				log.Warn("[ERR1=D100] [ERR2=22008] [ERR3=33000] " + exc.Message, exc);
				lblDgMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}
	}
}

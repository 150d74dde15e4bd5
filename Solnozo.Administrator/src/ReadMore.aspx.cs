/*
 * Manages the list of "read more" links on one subscription. The page reads the subscription ID,
 * template name and category from the query string, stores the subscription ID in SessionData, and
 * binds the links grid from ConsumerService. Adding, editing, deleting and moving links each call
 * ConsumerService and then reload the grid through LoadReadMoresOnSubscription, which also
 * refreshes the eDocumentDataSet field. ItemDataBound relies on that field while binding. It
 * enables or disables the row controls in cells 4 and 5, and it keeps MaxIndex in ViewState one
 * past the highest sequence in cell 2, which SaveReadMoreLink passes on as the new link's index.
 */
using System;

using Solnozo.Administrator.Controls;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Solnozo.Administrator {
	/// <summary>
	/// Summary description for ReadMore.
	/// </summary>
	public class ReadMore : System.Web.UI.Page {
		/// <summary>
		/// Filled only by LoadReadMoresOnSubscription. On a postback it stays null until that
		/// method runs, so ItemDataBound can use it only during the DataBind that follows the
		/// assignment.
		/// </summary>
		protected eDocument.Consumer.Service.eDocumentDataSet eDocumentDataSet;
		protected Panel pnlBreadCrumb;
		protected Panel pnlHeading;
		protected Label lblTemplateName;
		protected Panel pnlMessage;
		protected Label lblMessage;
		protected Panel pnlContent;
		protected Label lblLinkName;
		protected TextBox txtLinkName;
		protected Label lblMissingName;
		protected Label lblUrl;
		protected TextBox txtUrl;
		protected Label lblInvalidUriFormat;
		protected Label lblMissingUrl;
		protected LinkButton lnkBtnSaveReadMoreLink;
		protected DataGrid dgReadMoresOnEDocumentTemplate;
		private static global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(ReadMore).FullName);
				
		/// <summary>
		/// Read from the "Name" query value on every access, and null when that value is absent.
		/// </summary>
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

        /// <summary>
        /// Kept in ViewState so it survives postbacks, and reads as 0 until first set.
        /// ItemDataBound raises it, a delete resets it to 0, and SaveReadMoreLink sends it as the
        /// index of a new link.
        /// </summary>
        private int MaxIndex {
            get {
                int index = 0;   
                if((ViewState["maxindex"]) != null ) {
                    index = Convert.ToInt32(ViewState["maxindex"]);
                }
                return index;
            }
            set {
                ViewState["maxindex"] = value;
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
			this.lnkBtnSaveReadMoreLink.Command += new CommandEventHandler (this.SaveReadMoreLink);
			this.dgReadMoresOnEDocumentTemplate.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgReadMoresOnEDocumentTemplate_ItemCommand);
			this.dgReadMoresOnEDocumentTemplate.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgReadMoresOnEDocumentTemplate_CancelCommand);
			this.dgReadMoresOnEDocumentTemplate.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgReadMoresOnEDocumentTemplate_EditCommand);
			this.dgReadMoresOnEDocumentTemplate.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgReadMoresOnEDocumentTemplate_UpdateCommand);
			this.dgReadMoresOnEDocumentTemplate.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgReadMoresOnEDocumentTemplate_DeleteCommand);
			this.dgReadMoresOnEDocumentTemplate.ItemCreated +=new DataGridItemEventHandler(dgReadMoresOnEDocumentTemplate_ItemCreated);
			this.dgReadMoresOnEDocumentTemplate.ItemDataBound += new DataGridItemEventHandler(dgReadMoresOnEDocumentTemplate_ItemDataBound);
        }
		#endregion
		
		/// <summary>
		/// On a postback this runs before the command handlers, so the breadcrumb is rebuilt and
		/// the three validation labels are hidden on every request. A handler that runs afterwards
		/// then shows only the labels it needs.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e) {
			// Populer "breadcrumbs"...
		    SessionData.CategoryName = CategoryName;
		    Solnozo.Administrator.Controls.Breadcrumb.Reset();
            Solnozo.Administrator.Controls.Breadcrumb.Push(SessionData.CategoryName, null);
            Solnozo.Administrator.Controls.Breadcrumb.Push(TemplateName, null);
			Solnozo.Administrator.Controls.Breadcrumb.Push("Les mer", null);

			try {
				if(!SessionData.IsLoggedIn()) {
					Response.Redirect("~/LogIn.aspx");
				}

				// A malformed SubscriptionID makes the Guid constructor throw. That lands in the
				// catch below and shows the generic error message rather than the missing-ID one.
				Guid subscriptionID = GetSubscriptionID();
				lblMissingUrl.Visible = false;
				lblMissingName.Visible = false;
				lblInvalidUriFormat.Visible = false;

				// Returning here leaves SessionData.SubscriptionID as it was, so handlers that run
				// later in the same postback still use the session's ID.
				if(subscriptionID == Guid.Empty) {
					log.Error("[ERR1=D100] [ERR2=22010] [ERR3=33000]");
					lblMessage.Text = "Ugyldig forespørsel. Ingen abonnementsID i URL'en.";
					return;
				}
				
				lblTemplateName.Text = HttpUtility.HtmlEncode(TemplateName);									

				SessionData.SubscriptionID = subscriptionID;

                // The grid is bound only on the first request. On postbacks it is rebuilt from
                // view state and rebound only by the handlers after they change data.
                if(!IsPostBack) { 
					// Set focus to first input field
					SetFocus(txtLinkName);

					// Load datagrid
                    LoadReadMoresOnSubscription();
				}	
			} 
			catch (Exception x) {
				log.Error("[ERR1=D100] [ERR2=22009] [ERR3=33000] " + x.Message, x);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}

		/// <summary>
		/// Because the script key is fixed, only the first focus script registered on the page is
		/// emitted.
		/// </summary>
		private void SetFocus(WebControl webcontrol) {
			string scr = Solnozo.Administrator.Common.JavaScriptRepository.SetControlFocus(webcontrol.ClientID);
			this.Page.RegisterStartupScript("____SolnozoFocus", scr);
		}

		/// <summary>
		/// Does nothing when no subscription is in the session. With rows, the grid is shown and
		/// bound, which fires ItemDataBound for each row; with none, it is hidden and MaxIndex is
		/// left as it was.
		/// </summary>
		private void LoadReadMoresOnSubscription(){
			if(SessionData.SubscriptionID != Guid.Empty) { 

				eDocument.Consumer.ConsumerService consumerservice = new eDocument.Consumer.ConsumerService();
			    eDocumentDataSet = consumerservice.GetReadMoreOnSubscriptionListItemBySubscriptionID(SessionData.SubscriptionID);

			    if (eDocumentDataSet.ReadMoreOnSubscriptionListItem.Count != 0) {
				    dgReadMoresOnEDocumentTemplate.Visible = true;
				    dgReadMoresOnEDocumentTemplate.DataBind();		
			    } 
			    else {
				    log.Info("No ReadMoreOnSubscription items found for consumer = " + SessionData.Consumer.Username + " and subscription = " + SessionData.SubscriptionID);
				    dgReadMoresOnEDocumentTemplate.Visible = false;
			    }
			}
		}

		/// <summary>
		/// Returns Guid.Empty when the query value is absent; a present but malformed value throws
		/// FormatException to the caller.
		/// </summary>
		private Guid GetSubscriptionID() {
			Guid subscriptionID = System.Guid.Empty;

			if(Request.QueryString["SubscriptionID"] != null) {
				subscriptionID = new Guid(Request.QueryString["SubscriptionID"]);
			}

			return subscriptionID;
		} 
		
		/// <summary>
		/// Both empty-field checks run before the method returns, so a submit with neither title
		/// nor URL shows both missing labels at once.
		/// </summary>
		protected void SaveReadMoreLink(object sender, CommandEventArgs e) {
			try {
				bool isMissingValue = false;
				if(txtLinkName.Text.Trim().Length == 0) {
					// Felt "tittel" kan ikke være tom
					lblMissingName.Visible = true;
					isMissingValue = true;
				}

				if(txtUrl.Text.Trim().Length == 0) {
					// Feltet "URL" kan ikke være tom
					lblMissingUrl.Visible = true;
					isMissingValue = true;
				}

				if(isMissingValue) {
					return;
				}

				// Check if URI is valid
				string source = txtUrl.Text;
				try {
					if(source.Length > 0) { 
						if(!source.StartsWith("http://") && !source.StartsWith("https://")) {
							source = @"http://" + source;
						}
					}
					Uri tmpUri = new Uri(source);

				}
				catch (UriFormatException) {
					// Ugyldig URL
					lblInvalidUriFormat.Visible = true;
					return;
				}

				eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
				// The name is stored untrimmed. The new link's index is MaxIndex, one past the
				// highest sequence seen during the last bind: for example, 3 after rows with
				// sequences 0, 1 and 2.
				consumerService.AddReadMoreLink(SessionData.SubscriptionID, SessionData.Consumer.ConsumerID, txtLinkName.Text, source, MaxIndex);

				// Logs the URL as typed, without any added prefix.
				log.Info("Saved readmore for consumer = " + SessionData.Consumer.Username + " ReadMore = " + txtLinkName.Text + ", " + txtUrl.Text);
				
				// Load datagrid
				LoadReadMoresOnSubscription();
			}
			catch (Exception x) {
				log.Error("[ERR1=D100] [ERR2=22011] [ERR3=33000] " + x.Message, x);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}

		
		/// <summary>
		/// Reads the edited name and URL from the text boxes the grid places in cells 0 and 1 of
		/// the edit row, and keys the update by the row's DataKey. Here -1 goes in the sequence
		/// position, whereas the move handlers pass null texts and a real sequence.
		/// </summary>
		public void dgReadMoresOnEDocumentTemplate_UpdateCommand(object sender, DataGridCommandEventArgs e) {
			string readMoreID = dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex].ToString();
			try {
				string linkName = ((TextBox) e.Item.Cells[0].Controls[0]).Text;
				string url = ((TextBox) e.Item.Cells[1].Controls[0]).Text;

                Guid guid_dataGridID = new Guid(dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex].ToString());

				eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
                consumerService.UpdateReadMoreLink(guid_dataGridID, SessionData.SubscriptionID, linkName, url, -1);

				log.Info("Updated ReadMoreLink, ReadMore = " + readMoreID + ", " + linkName + ", " + url);

				// Leaving edit mode before reloading makes the rebind render the row as a normal
				// item again.
				dgReadMoresOnEDocumentTemplate.EditItemIndex = -1;

				LoadReadMoresOnSubscription();
			} catch (Exception x) {
				log.Error("[ERR1=D100] [ERR2=22012] [ERR3=33000] ReadMoreID = " + readMoreID + ": " + x.Message, x);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		
		}
		
		public void dgReadMoresOnEDocumentTemplate_CancelCommand(object sender, DataGridCommandEventArgs e) {
			dgReadMoresOnEDocumentTemplate.EditItemIndex = -1;
			LoadReadMoresOnSubscription();
		}

        /// <summary>
        /// Cell 2 holds the row's sequence as text; text that isn't a number throws
        /// FormatException.
        /// </summary>
        private int GetSequence(DataGridItem item) 
        {
            return Convert.ToInt32(item.Cells[2].Text);
        }
        public void dgReadMoresOnEDocumentTemplate_DeleteCommand(object sender, DataGridCommandEventArgs e) {
			string readMoreID = dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex].ToString();
			try {
				Guid guid_dataGridID = new Guid(readMoreID);

				eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
				consumerService.DeleteReadMoreLink(guid_dataGridID, SessionData.SubscriptionID);

				dgReadMoresOnEDocumentTemplate.EditItemIndex = -1;

				log.Info("Deleted ReadMore. ReadMoreID = " + readMoreID);
				
				// ItemDataBound can only raise MaxIndex, so resetting it to 0 lets the rebind
				// recompute it from the remaining rows.
				MaxIndex = 0;

				LoadReadMoresOnSubscription();
			} catch (Exception x) {
				log.Error("[ERR1=D100] [ERR2=22013] [ERR3=33000] ReadMoreID = " + readMoreID + ": " + x.Message, x);
				lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
			}
		}

		/// <summary>
		/// Marks the clicked row for editing and rebinds, which makes ItemCreated widen the edit
		/// text boxes.
		/// </summary>
		public void dgReadMoresOnEDocumentTemplate_EditCommand(object sender, DataGridCommandEventArgs e) {
            e.Item.Cells[4].Enabled = false;
            e.Item.Cells[5].Enabled = false;

			dgReadMoresOnEDocumentTemplate.EditItemIndex = e.Item.ItemIndex;
			LoadReadMoresOnSubscription();
       }

		/// <summary>
		/// Fires for every row. For the edit row, cells 0 and 1 hold the grid's text boxes, which
		/// are widened to 90% of the cell.
		/// </summary>
		private void dgReadMoresOnEDocumentTemplate_ItemCreated(object sender, DataGridItemEventArgs e) {
			if (e.Item.ItemType == ListItemType.EditItem) {
				TextBox tb_linkname = (TextBox)e.Item.Cells[0].Controls[0];
				tb_linkname.Width = Unit.Percentage(90);

				TextBox tb_url = (TextBox)e.Item.Cells[1].Controls[0];
				tb_url.Width = Unit.Percentage(90);
			}

		}

		private void dgReadMoresOnEDocumentTemplate_ItemDataBound(object sender, DataGridItemEventArgs e) {
			try {
				// Header, footer and edit rows are skipped, so the edit row changes neither
				// enabled state nor MaxIndex.
				if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
					// With a single row, the controls in cells 4 and 5 are both disabled.
					// Otherwise the first row disables cell 5, the last row disables cell 4, and
					// middle rows keep both enabled.
					if (eDocumentDataSet.ReadMoreOnSubscriptionListItem.Count == 1) {
						((WebControl)(e.Item.Cells[5].Controls[0])).Enabled = false;
						((WebControl)(e.Item.Cells[4].Controls[0])).Enabled = false;
					} 
					else if (e.Item.ItemIndex == 0) {
						((WebControl)(e.Item.Cells[5].Controls[0])).Enabled = false;
						((WebControl)(e.Item.Cells[4].Controls[0])).Enabled = true;
					} 
					else if (e.Item.ItemIndex == eDocumentDataSet.ReadMoreOnSubscriptionListItem.Count - 1) {
						((WebControl)(e.Item.Cells[4].Controls[0])).Enabled = false;
						((WebControl)(e.Item.Cells[5].Controls[0])).Enabled = true;
					} 
					else {
						((WebControl)(e.Item.Cells[4].Controls[0])).Enabled = true;
						((WebControl)(e.Item.Cells[5].Controls[0])).Enabled = true;
					}

					// Example: sequences 0, 1 and 2 bound in turn raise MaxIndex to 1, 2 and then
					// 3. A sequence smaller than the current MaxIndex leaves it unchanged.
					int readMoreIndex = Convert.ToInt32(e.Item.Cells[2].Text);
					if(!(readMoreIndex < MaxIndex))
						MaxIndex = readMoreIndex + 1;
				}
			}
			catch(Exception x) {
				// A failure here is only logged as a warning. The row keeps whatever enabled state
				// was set before the failure, and binding continues with the next row.
				log.Warn("Failed to set maxindex: " + x.Message, x);
			}
		}
		
		/// <summary>
		/// Both moves swap sequences with the neighbouring grid row, which assumes neighbouring
		/// rows hold consecutive sequences in display order.
		/// </summary>
		private void dgReadMoresOnEDocumentTemplate_ItemCommand(object source, DataGridCommandEventArgs e) {
            try {
                // Hvis MoveDown trykkes...
                if (e.CommandName == "MoveDown") {
          
                    eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
                    Guid dataGridID = new Guid(dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex].ToString());
                    int sequence = GetSequence(e.Item);
                    
                    // Bytt rekkefølge
                    consumerService.UpdateReadMoreLink(dataGridID, SessionData.SubscriptionID, null, null, sequence + 1);

                    dataGridID = new Guid(dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex + 1].ToString());
                    consumerService.UpdateReadMoreLink(dataGridID, SessionData.SubscriptionID, null, null, sequence);

                    LoadReadMoresOnSubscription();
                }

                else if (e.CommandName == "MoveUp") {
                    eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
                    Guid dataGridID = new Guid(dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex].ToString());
                    int sequence = GetSequence(e.Item);
                    // Mirror of MoveDown: the clicked row gets sequence − 1, and the row above
                    // (ItemIndex − 1) takes its old sequence.
                    consumerService.UpdateReadMoreLink(dataGridID, SessionData.SubscriptionID, null, null, sequence - 1);

                    dataGridID = new Guid(dgReadMoresOnEDocumentTemplate.DataKeys[e.Item.ItemIndex - 1].ToString());
                    consumerService.UpdateReadMoreLink(dataGridID, SessionData.SubscriptionID, null, null, sequence);

                    LoadReadMoresOnSubscription();
                }
            } catch (Exception x) {
                // Failures, including an out-of-range neighbour index, are only logged. lblMessage
                // is not set and the grid is not reloaded.
                log.Warn("Failed to execute ItemCommand: " + x.Message, x);
            }

			
		}
	}
}

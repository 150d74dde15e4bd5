/*
 * Shows and maintains the integration items of one field relation in the current template. On the
 * first load it deserializes the template, finds the FieldRelation named in the query string and
 * stores it in SessionData. It then fetches the subscription's items, sorts them and stores them
 * in SessionData.IntegrationItems. The CreateItem and ItemList controls are rebuilt on every
 * request so that their events can be raised on postback. Each create, update or delete event
 * reloads the items through EnsureItems(true), refreshes the list and shows a status message, so
 * SessionData carries the relation and the items from request to request.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;
using Solnozo.Administrator.Controls.FieldRelation;
using eDocument.Controls.FieldRelations;
using eDocument.Core;
using eDocument.Consumer.Service;
using Common.Logging;
using eDocument.Controls;
using eDocument.DOM;

namespace Solnozo.Administrator
{
	public class ShowFieldRelation : System.Web.UI.Page
	{
        ILog log = LogManager.GetLogger(typeof(ShowFieldRelation).FullName);
		/// <summary>
		/// Both controls are kept in fields because the event handlers below call list.Update() on
		/// the instance that SetupListPanel added to the page.
		/// </summary>
		private ItemList list;
        private CreateItem createItem;

		protected Panel pnlBreadCrumb;
		protected Panel pnlHeading;
		protected Label lblTemplateName;
		protected Panel pnlMessage;
		protected Label lblMessage;
		protected Panel pnlContent;
		protected Panel pnlCreateItem;
		protected HyperLink lnkUseExisting;
		protected HyperLink lnkFetchXml;
		protected Panel pnlItems;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // The breadcrumb is pushed before the login check, so a request that is redirected to
            // the login page has still pushed its entry. The label includes the parent caption
            // only when ParentKeyValueCaption is given.
            if (!string.IsNullOrEmpty(Request.QueryString["ParentKeyValueCaption"]))
				Solnozo.Administrator.Controls.Breadcrumb.Push(string.Format("Rediger feltverdi for {0} ({1})", Request.QueryString["FieldRelationCaption"], Request.QueryString["ParentKeyValueCaption"]), Request.Url.OriginalString);
			else
				Solnozo.Administrator.Controls.Breadcrumb.Push(string.Format("Rediger feltverdi for {0}", Request.QueryString["FieldRelationCaption"]), Request.Url.OriginalString);

			try
			{
				// Without a logged-in session the request goes to the login page and none of the
				// setup below runs.
				if (!SessionData.IsLoggedIn())
				{
					Response.Redirect("~/LogIn.aspx");
				}
				else
				{
					// Clearing the label on every load keeps a status from an earlier postback
					// from staying on screen. The control event handlers run after Page_Load and
					// set the label again.
					lblMessage.Text = string.Empty;

                    // update navigation link
                    lnkFetchXml.NavigateUrl = "~/FieldRelationFetchXml.aspx?FieldRelationCaption=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["FieldRelationCaption"]);
                    lnkUseExisting.NavigateUrl = "~/SelectFieldValues.aspx?FieldRelationCaption=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString["FieldRelationCaption"]);
                    // ParentKeyValueID is appended to both links, while ParentFieldRelationName
                    // below is added only to the fetch-XML link.
                    if (!string.IsNullOrEmpty(Request.QueryString["ParentKeyValueID"]))
					{
						lnkFetchXml.NavigateUrl += "&ParentKeyValueID=" + Request.QueryString["ParentKeyValueID"];
						lnkUseExisting.NavigateUrl += "&ParentKeyValueID=" + Request.QueryString["ParentKeyValueID"];
					}
					if (!string.IsNullOrEmpty(Request.QueryString["ParentFieldRelationName"]))
					{
						lnkFetchXml.NavigateUrl += "&ParentFieldRelationName=" + HttpUtility.UrlEncode(Request.QueryString["ParentFieldRelationName"]);
					}

					lblTemplateName.Text = HttpUtility.HtmlEncode(SessionData.eDocumentTemplateName);

					// The create panel is built only once a field relation is known, and the list
					// only after the items are loaded. On a postback both Ensure methods return
					// true without doing any work, so the controls are rebuilt from SessionData
					// and the events they raise can be handled.
					if (EnsureFieldRelation())
					{
						SetupCreatePanel();

						if (EnsureItems(false))
						{
							SetupListPanel();
						}
					}
				}
			}
			catch (Exception ex)
			{
                // The ?. operator keeps this log line from throwing when no consumer is in the
                // session. The user sees only a generic message.
                log.Error("[ERR1=D100] [ERR2=22016] [ERR3=33000] [Username = " + SessionData.Consumer?.Username + "], FieldRelationID =  " + Request.QueryString["FieldRelationID"] + ex.Message, ex);
                lblMessage.Text = "En feil oppstod. Vennligst forsøk igjen senere.";
            }
		}

		#region Create
		private void SetupCreatePanel()
		{
			// Clearing the panel first means that a second call in the same request replaces the
			// control instead of adding another one.
			pnlCreateItem.Controls.Clear();
            createItem = new CreateItem();
            createItem.ItemCreated += new EventHandler(createItem_ItemCreated);
            createItem.ItemEvent += new ItemEventHandler(createItem_ItemEvent);
			pnlCreateItem.Controls.Add(createItem);
		}

		private void SetOkMessage(string message)
		{
			lblMessage.ForeColor = Color.Green;
			lblMessage.Text = message;
		}

		private void SetErrorMessage(string message)
		{
			lblMessage.ForeColor = Color.Red;
			lblMessage.Text = message;
		}

		private void ClearMessage()
		{
			lblMessage.Text = string.Empty;
		}
		#endregion Create

		#region List
		private void SetupListPanel()
		{
			pnlItems.Controls.Clear();
			list = new ItemList();
			list.ItemUpdated += new EventHandler(list_ItemUpdated);
			list.ItemDeleted += new EventHandler(list_ItemDeleted);
			pnlItems.Controls.Add(list);
		}
		#endregion List

		/// <summary>
		/// Does its work only on the first GET, and postbacks reuse SessionData.FieldRelation. It
		/// returns false only when no relation matches, after logging the failure and setting the
		/// user message.
		/// </summary>
		private bool EnsureFieldRelation()
		{
			if (!IsPostBack)
			{
				eDocument.Consumer.ConsumerService cs = new eDocument.Consumer.ConsumerService();

                // The template for SessionData.eDocumentTemplateID comes back as bytes and is
                // deserialized into an eDoc so that its FieldRelation fields can be searched by
                // name.
                byte[] template = cs.GetEDocumentByEDocumentTemplateID(SessionData.eDocumentTemplateID);
				
                eDoc tmpDoc = eDocument.Core.BinaryDeserializer.Deserialize(template);

                // Forsøk #1 finne riktig integrasjonsfelt med nøyaktig navn (inkludert versjon).
                ArrayList fields = tmpDoc.GetFieldsOfType(typeof(FieldRelation), null, false);
                if (fields != null && fields.Count > 0)
                {
                    // This pass has no break, so when several relations share the requested name,
                    // the last one in the list is kept.
                    for (int i = 0; i < fields.Count; i++)
                    {
                        FieldRelation fieldRelation = fields[i] as FieldRelation;
                        if (fieldRelation != null && fieldRelation.Name == Request.QueryString["FieldRelationName"])
                        {
                            SessionData.FieldRelation = fieldRelation;
                        }
                    }
                }

				// The second pass runs only while nothing is stored yet, and it stops at the first
				// relation with the requested name.
				if (SessionData.FieldRelation == null)
				{
					ArrayList fieldRelations = tmpDoc.GetFieldsOfType(typeof(FieldRelation), null, false);
					if (fieldRelations != null)
					{
						for (int i = 0; i < fieldRelations.Count; i++)
						{
							FieldRelation fieldRelation = fieldRelations[i] as FieldRelation;
							if (fieldRelation != null)
							{
                                if (fieldRelation.Name == Request.QueryString["FieldRelationName"])
                                {
                                    SessionData.FieldRelation = fieldRelation;
                                    break;
                                }
							}
						}
					}
				}

                // Sjekk forsøk #1 og #2
				if (SessionData.FieldRelation == null)
				{
                    log.Error("[ERR1=D130] [ERR2=22017] [ERR3=33000]" + " No FieldRelation with name = " + Request.QueryString["FieldRelationName"] + " was found. Is the database out of sync with the edoc object?");
					lblMessage.Text = "En feil har oppstått. Ta kontakt med support.";
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// Runs on the first load, or whenever ignoreIsPostBack is true, as it is in the event
        /// handlers. It always returns true, and any status it has to report goes to lblMessage
        /// instead.
        /// </summary>
        private bool EnsureItems(bool ignoreIsPostBack)
        {
            if (ignoreIsPostBack || !IsPostBack)
            {
                // Reset on every reload, so the flag becomes true only in the custom-sort case
                // below.
                SessionData.UseSpecificSortSequence = false;

                eDocument.Consumer.ConsumerService cs = new eDocument.Consumer.ConsumerService();
                // Guid.Empty is passed when no parent is given. A value that is not a valid Guid
                // throws a FormatException, which Page_Load's catch turns into the generic message
                // when the call comes from there.
                Guid parentID = string.IsNullOrEmpty(Request.QueryString["ParentKeyValueID"]) ? Guid.Empty : new Guid(Request.QueryString["ParentKeyValueID"]);
                IntegrationItem[] items = cs.GetIntegrationItemsBySubscriptionIDAndFieldRelationName(SessionData.SubscriptionID, SessionData.FieldRelation.Name, parentID);
                MultipleChoiceControl mc = SessionData.FieldRelation.KeyField.Field as MultipleChoiceControl;
                // A sort by sequence is considered only when the key field is a
                // MultipleChoiceControl with a custom sort direction and at least one item exists.
                if (items.Length > 0 && mc != null && mc.SortDirection == eDocument.Core.SortDirection.Custom)
                {
                    bool missingSequence = false;
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].Source == IntegrationItemSource.eDocument) // eDocuments usually misses the Sequence
                        {
                            missingSequence = true;
                            ItemHeader.CurrentSortColumn = "keyfieldcaption";
                            break;
                        }
                    }
                    if (!missingSequence)
                    {
                        SessionData.UseSpecificSortSequence = true;
                        ItemHeader.CurrentSortColumn = "sequence";
                    }

                }
                // The session keeps its own ArrayList of the items, sorted by ItemHeader's current
                // column and order. The branch above may have changed that column.
                SessionData.IntegrationItems = new ArrayList(items);
                ItemComparer comparer = new ItemComparer();
                comparer.SortColumn = ItemHeader.CurrentSortColumn;
                comparer.Ascending = ItemHeader.CurrentSortOrderIsAsc;
                SessionData.IntegrationItems.Sort(comparer);

                // Checks that the stored sequences are exactly 0, 1, 2 and so on in sorted order.
                // For example, sequences 0, 1, 3 fail at index 2 because 3 != 2.
                if (SessionData.IntegrationItems.Count > 0 && SessionData.UseSpecificSortSequence)
                {
                    items = (IntegrationItem[])SessionData.IntegrationItems.ToArray(typeof(IntegrationItem));
                    bool numbersAreOutOfSync = false;
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].KeyValue.Sequence != i)
                        {
                            numbersAreOutOfSync = true;
                            break;
                        }
                    }
                    if (numbersAreOutOfSync)
                    {
                        // if number is not sequence 0, 1, 2 .. x - then we order by KeyValue and give
                        // the items a new SEQUENCE number.
                        SessionData.UseSpecificSortSequence = false;
                        comparer.SortColumn = "keyfieldcaption";
                        comparer.Ascending = ItemHeader.CurrentSortOrderIsAsc;
                        SessionData.IntegrationItems.Sort(comparer);
                        items = (IntegrationItem[])SessionData.IntegrationItems.ToArray(typeof(IntegrationItem));
                        for (int i = 0; i < items.Length; i++)
                        {
                            items[i].KeyValue.Sequence = i;
                        }

                        try
                        {
                            eDocument.Consumer.Service.UpdateIntegrationItemRequest req = new eDocument.Consumer.Service.UpdateIntegrationItemRequest();
                            req.IntegrationItem = items;
                            // All items are sent in one update request, and the session list is
                            // replaced only when that call returns without throwing.
                            cs.UpdateIntegrationItem(req);
                            SessionData.IntegrationItems = new ArrayList(items);
                        }
                        catch (Exception e)
                        {
                            log.Error("[ERR1=D100] [ERR2=22023] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "], FieldRelationID =  " + HttpContext.Current.Request.QueryString["FieldRelationID"] + e.Message, e);
                            // A failed save is logged and shown in red. The renumbered sequences
                            // are not sent again here.
                            SetErrorMessage("En feil oppstod: " + e.Message);
                        }

                        // This line is reached whether the update succeeded or failed, because the
                        // catch only logs and sets a message.
                        SessionData.UseSpecificSortSequence = true;
                    }
                }
            }
            return true;
		}

		/// <summary>
		/// The fixed script key means at most one focus script is registered per page render, and a
		/// later call does not add a second one.
		/// </summary>
		private void SetFocus(WebControl webControl)
		{
			string script = Common.JavaScriptRepository.SetControlFocus(webControl.ClientID);

			this.Page.RegisterStartupScript("____SolnozoFocus", script);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The designer setup runs before base.OnInit raises the Init event.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion

		/// <summary>
		/// Reloading before list.Update() lets the list show the new item. The reload also runs the
		/// sequence check again.
		/// </summary>
		private void createItem_ItemCreated(object sender, EventArgs e)
		{
			EnsureItems(true);
			list.Update();
			SetOkMessage("Verdi opprettet");
		}

		private void list_ItemUpdated(object sender, EventArgs e)
		{
			EnsureItems(true);
			list.Update();
			SetOkMessage("Endring lagret");
		}

		private void list_ItemDeleted(object sender, EventArgs e)
		{
			EnsureItems(true);
			list.Update();
			SetOkMessage("Verdi slettet");
		}

		/// <summary>
		/// The control's own result message is shown in green when IsSuccess is set and in red
		/// otherwise.
		/// </summary>
		private void createItem_ItemEvent(object sender, ItemEventArgs e)
		{
			if (e.IsSuccess)
			{
				SetOkMessage(e.Message);
			}
			else
			{
				SetErrorMessage(e.Message);
			}
		}
    }
}

/*
 * Copies existing field values from another subscribed template's field relation into the field
 * relation being edited. The user first picks a source template; each option's value is
 * "templateID|subscriptionID". Then the user picks one of its field relations, and the page lists
 * that relation's items read-only. Import sends a DuplicateFieldValues request. The source comes
 * from the dropdowns, and the target template, subscription and field relation come from the
 * session set by earlier pages. The page then returns to the previous breadcrumb.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Solnozo.Administrator.Controls;
using Solnozo.Administrator.Controls.FieldRelation;
using Common.Logging;
using Brevity.StringTemplate;
using eDocument.Core.Services.Service;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using eDocument.Controls.FieldRelations;

namespace Solnozo.Administrator
{
    public class SelectFieldValues : System.Web.UI.Page
    {
        /// <summary>
        /// Set only when a template is selected and the item table is built.
        /// </summary>
        ItemList items;

        protected Panel pnlBreadCrumb;
        protected Panel pnlHeading;
        protected Label lblTemplateName;
        protected Panel pnlMessage;
        protected Label lblMessage;
        protected Label Label1;
        protected DropDownList ddlTemplate;
        protected Label Label2;
        protected DropDownList ddlFieldRelation;
        protected Panel pnlItems;
        protected Button btnImport;
        protected Label FeilMelding;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This breadcrumb entry uses the full original URL, query string included.
            Breadcrumb.Push("Hent eksisterende verdier", this.Request.Url.OriginalString);
            
            if (!SessionData.IsLoggedIn())
            {
                // Redirect ends the response, so nothing below it runs for a user who is not
                // logged in.
                Response.Redirect("~/LogIn.aspx");
            }

            // Only the first load fills the dropdowns. On postbacks they are restored from view
            // state, and the change handlers rebuild the table.
            if (!IsPostBack)
            {
                PopulateTemplateDdl();
                // On the first load the "---" placeholder is selected with an empty value, so this
                // adds no table.
                PopulateItemsTable();
            }
        }

        private void PopulateTemplateDdl()
        {
            // The placeholder must stay first: ddlTemplate_SelectedIndexChanged treats index 0 as
            // "nothing selected".
            ddlTemplate.Items.Add(new ListItem("---", string.Empty));
            DataRow[] rows = SessionData.CategoriesTemplatesDataSet.SubscribedEDocumentTemplate.Select(null, "Name ASC");
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i] != null)
                {
                    eDocumentDataSet.SubscribedEDocumentTemplateRow template = (eDocumentDataSet.SubscribedEDocumentTemplateRow)rows[i];
                    // Only templates whose HasFieldRelation column is not null are listed; the
                    // flag's value itself is not checked.
                    if (!template.IsHasFieldRelationNull())
                    {
                        // Both IDs are packed into one value. Later code splits on '|' and takes
                        // [0] for the template and [1] for the subscription.
                        ddlTemplate.Items.Add(new ListItem(template.Name, template.eDocumentTemplateID.ToString() + "|" + template.SubscriptionID));
                    }
                }
            }
        }

        private void PopulateFieldRelationDdl()
        {
            Guid selectedTemplateID = new Guid(ddlTemplate.SelectedValue.Split('|')[0]);
            ConsumerService svc = new ConsumerService();
            eDocumentDataSet eDocumentsDataSet = svc.GetFieldRelations(selectedTemplateID);

            // Cleared first so relations from an earlier template do not remain.
            ddlFieldRelation.Items.Clear();

            if (eDocumentsDataSet != null && eDocumentsDataSet.FieldRelation.Count > 0)
            {
                DataRow[] rows = eDocumentsDataSet.FieldRelation.Select(null, "Caption ASC");
                for (int i = 0; i < rows.Length; i++)
                {
                    eDocumentDataSet.FieldRelationRow fldrel = (eDocumentDataSet.FieldRelationRow)rows[i];
                    ddlFieldRelation.Items.Add(new ListItem(fldrel.Caption, fldrel.Name));
                }

                // With exactly one relation there is no placeholder, so it is already selected and
                // its items are shown at once. With several, a "---" entry is added at the top and
                // the user must choose one.
                if (eDocumentsDataSet.FieldRelation.Count == 1)
                {
                    PopulateItemsTable();
                }
                else
                {
                    ddlFieldRelation.Items.Insert(0, new ListItem("---", String.Empty));
                }
            }
            else
            {
                ddlFieldRelation.Items.Clear();
            }
        }

        private void PopulateItemsTable()
        {
            // An empty value means the placeholder is selected, so no table is built.
            if (ddlTemplate.SelectedValue != null && ddlTemplate.SelectedValue.Length > 0)
            {
                // A new read-only ItemList is created and added to the panel each time the table
                // is filled.
                items = new ItemList();
                items.EnableEdit = false;
                pnlItems.Controls.Add(items);

                Guid subscriptionID = new Guid(ddlTemplate.SelectedValue.Split('|')[1]);
                // This is empty when the relation placeholder is selected.
                string fieldrelationName = ddlFieldRelation.SelectedValue;

                // EnsureItems stores the fetched items in the session and is called before
                // items.Update.
                EnsureItems(subscriptionID, fieldrelationName);

                items.Update();
            }
        }

        private void EnsureItems(Guid subscriptionID, string fieldRelationName)
        {

            ConsumerService svc = new ConsumerService();

            ///
            /// Get IntegrationItems
            /// 
            IntegrationItem[] items = svc.GetIntegrationItemsBySubscriptionIDAndFieldRelationName(subscriptionID, fieldRelationName, Guid.Empty);
            // The service result is copied into a session ArrayList and replaces any earlier list.
            SessionData.IntegrationItems = new ArrayList(items);

            // The list is sorted by the column and direction currently set on ItemHeader.
            ItemComparer itemcomparer = new ItemComparer();
            itemcomparer.SortColumn = ItemHeader.CurrentSortColumn;
            itemcomparer.Ascending = ItemHeader.CurrentSortOrderIsAsc;
            SessionData.IntegrationItems.Sort(itemcomparer);

            // With no items, a "Ingen verdier" label is added to the panel next to the list.
            if (items == null || (items != null && items.Length == 0))
            {
                Label l = new Label();
                l.Text = "Ingen verdier";
                pnlItems.Controls.Add(l);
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            
        }
        #endregion

        protected void ddlTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the placeholder. The relation list is emptied and disabled until a real
            // template is chosen.
            if (ddlTemplate.SelectedIndex == 0)
            {
                ddlFieldRelation.Items.Clear();
                ddlFieldRelation.Enabled = false;
            }
            else
            {
                ddlFieldRelation.Enabled = true;
                PopulateFieldRelationDdl();
            }
        }

        protected void ddlFieldRelation_SelectedIndexChanged(object sender, EventArgs e)
        {
            PopulateItemsTable();
        }

        protected void btnImport_Click(object sender, EventArgs e)
        {
            try
            {
                DuplicateFieldValuesRequest dupValsRequest = new DuplicateFieldValuesRequest();
                // The source relation and subscription come from the dropdowns. The target
                // template, subscription and relation name come from the session.
                dupValsRequest.OldFieldRelationName = ddlFieldRelation.SelectedValue;
                dupValsRequest.OldSubscriptionID = new Guid(ddlTemplate.SelectedValue.Split('|')[1]);
                dupValsRequest.NewEDocumentTemplateID = SessionData.eDocumentTemplateID;
                dupValsRequest.NewSubscriptionID = SessionData.SubscriptionID;
                dupValsRequest.NewFieldRelationName = SessionData.FieldRelation.Name;
                // A parent key value is sent only when the query string provides one.
                if(!string.IsNullOrEmpty(Request.QueryString["ParentKeyValueID"]))
                dupValsRequest.ParentKeyValueID = new Guid(Request.QueryString["ParentKeyValueID"]);

                ConsumerService svc = new ConsumerService();
                DuplicateFieldValuesResponse dupValsResponse = svc.DuplicateFieldValues(dupValsRequest);

                // endResponse is false, so the redirect to the previous breadcrumb does not throw
                // into the catch below.
                Response.Redirect(Breadcrumb.BrowseBack().Url, false);
            }
            catch (Exception error)
            {
                // The raw exception message is shown to the user, for example when no field
                // relation is stored in the session.
                FeilMelding.Text = error.Message;
            }
        }
    }
}

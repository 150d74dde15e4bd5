/*
 * Lets a logged-in user pick the top-level field relation of a template to edit. Page_Load copies
 * the category, template ID, subscription ID and name from the query string into the session and
 * rebuilds the breadcrumb. It then fetches the template's field relations. With exactly one
 * top-level relation it redirects straight to ShowFieldRelation; otherwise it lists one link per
 * relation, sorted by caption. Failures are logged and a generic message replaces the prompt.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Solnozo.Administrator.Controls;
using Solnozo.Administrator.Controls.FieldRelation;
using Common.Logging;
using Brevity.StringTemplate;

using eDocument.Core.Services.Service;
using eDocument.Consumer;
using eDocument.Consumer.Service;

namespace Solnozo.Administrator
{
    public class SelectFieldRelation : System.Web.UI.Page
    {
        private global::Common.Logging.ILog log = LogManager.GetLogger(typeof(SelectFieldRelation));

        protected Panel pnlBreadCrumb;
        protected Panel pnlHeading;
        protected Label lblTemplateName;
        protected Panel pnlMessage;
        protected Label lblMessage;
        protected Panel pnlContent;
        protected Label lblPrompt;
        protected Panel pnlFieldRelations;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The category is only overwritten when given, so a category stored earlier in the
            // session is kept.
            if(!string.IsNullOrEmpty(Request.QueryString["CategoryName"]))
            SessionData.CategoryName = Request.QueryString["CategoryName"];
            // These Guid constructors run before the try block and before the login check. A
            // missing or malformed ID throws out of Page_Load instead of showing the page's
            // message.
            SessionData.eDocumentTemplateID = new Guid(Request.QueryString["eDocumentTemplateID"]);
            SessionData.SubscriptionID = new Guid(Request.QueryString["SubscriptionID"]);
            SessionData.eDocumentTemplateName = Request.QueryString["Name"];
            //Breadcrumb
            Breadcrumb.Reset();
            Breadcrumb.Push(SessionData.CategoryName);
            Breadcrumb.Push(Request.QueryString["Name"]);
            try
            {
                if (!SessionData.IsLoggedIn())
                {
                    Response.Redirect("~/LogIn.aspx");
                }
                else
                {
                    lblMessage.Text = string.Empty;
                    lblPrompt.Visible = true;
                    // Clears any field relation left in the session from earlier, before a new one
                    // is chosen.
                    SessionData.FieldRelation = null;

                    // The template name comes from the query string and is HTML-encoded before
                    // going into the label.
                    lblTemplateName.Text = HttpUtility.HtmlEncode(Request.QueryString["Name"]);

                    ConsumerService svc = new ConsumerService();
                    eDocumentDataSet eDocumentsDataSet = svc.GetFieldRelations(SessionData.eDocumentTemplateID);

                    if (eDocumentsDataSet != null && eDocumentsDataSet.FieldRelation.Count > 0)
                    {
                        // Top-level relations are those with a null ParentFieldRelationName,
                        // sorted by caption.
                        DataRow[] rows = eDocumentsDataSet.FieldRelation.Select("ParentFieldRelationName IS NULL", "Caption ASC");
                        if (rows.Length == 1)
                        {
                            eDocumentDataSet.FieldRelationRow fldrel = (eDocumentDataSet.FieldRelationRow)rows[0];
                            // endResponse is false, so no ThreadAbortException is thrown into the
                            // surrounding catch, which would otherwise show the error message.
                            Response.Redirect("~/ShowFieldRelation.aspx?FieldRelationID=" + fldrel.FieldRelationID
                                + "&FieldRelationCaption=" + HttpUtility.UrlEncode(fldrel.Caption) + "&FieldRelationName=" + HttpUtility.UrlEncode(fldrel.Name), false);
                        }
                        else
                        {
                            // This breadcrumb points back to this page with the same template,
                            // subscription and name. It is only pushed when there is a choice to
                            // return to.
                            Breadcrumb.Push("Velg hovedfelt", "~/SelectFieldRelation.aspx?eDocumentTemplateID=" + SessionData.eDocumentTemplateID
                                + "&SubscriptionID=" + SessionData.SubscriptionID + "&Name=" + HttpUtility.UrlEncode(SessionData.eDocumentTemplateName));
                            for (int i = 0; i < rows.Length; i++)
                            {
                                HyperLink l = new HyperLink();
                                // Caption and name are URL-encoded for the query string; the ID is
                                // a plain value.
                                l.NavigateUrl = "~/ShowFieldRelation.aspx?FieldRelationID=" + ((eDocumentDataSet.FieldRelationRow)rows[i]).FieldRelationID
                                + "&FieldRelationCaption=" + HttpUtility.UrlEncode(((eDocumentDataSet.FieldRelationRow)rows[i]).Caption) + "&FieldRelationName=" + HttpUtility.UrlEncode(((eDocumentDataSet.FieldRelationRow)rows[i]).Name);
                                // The caption is HTML-encoded because the HyperLink writes its
                                // Text as markup.
                                l.Text = HttpUtility.HtmlEncode(((eDocumentDataSet.FieldRelationRow)rows[i]).Caption);
                                pnlFieldRelations.Controls.Add(l);
                                // A line break after each link stacks the links vertically.
                                pnlFieldRelations.Controls.Add(new LiteralControl("<br />"));
                            }
                        }
                    }
                    else
                    {
                        // No field relations is logged as a warning, not an error, and the prompt
                        // is hidden.
                        log.Warn("[ERR1=D100] [ERR2=22015] [ERR3=33000]" +
                                    "No FieldRelations for consumer = " + SessionData.Consumer.Username +
                                    ", eDocumentTemplateID = " + SessionData.eDocumentTemplateID);
                        lblMessage.Text = "Ingen felter å redigere. Ta kontakt med support.";
                        lblPrompt.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("[ERR1=D100] [ERR2=22014] [ERR3=33000] " + ex.Message, ex);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
                lblPrompt.Visible = false;
            }
        }
        
        #region Web Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The base OnInit runs after InitializeComponent.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        #endregion


    }
}

/*
 * Lets a logged-in consumer override a template category's caption, description and image URL, or
 * reset them to the server defaults. The category comes from the CategoryID query value. Its
 * current values are read from the session copy of the categories dataset, not fetched from the
 * server. Saving sends the new values to ConsumerService, mirrors them into that session row and
 * returns to Main.aspx. Resetting deletes the consumer's override, copies the server's category
 * values into the session row and reloads the form. Failures in either handler are logged with a
 * code and shown as a generic message.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common.Logging;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Common;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
    public class EditCategory : System.Web.UI.Page
    {
        protected Panel pnlBreadCrumb;
        protected Panel pnlHeading;
        protected Panel pnlMessage;
        protected Label lblMessage;
        protected Panel pnlContent;
        protected Label lblCategoryName;
        protected TextBox txtCategoryName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label lblUrlToImage;
        protected TextBox txtImageUrl;
        protected Label lblRecHeight;
        protected Label lblRecWidth;
        protected TextBox txtDescription;
        protected LinkButton lnkBtnSave;
        protected LinkButton lnkBtnResetCategory;

        private static readonly ILog log = LogManager.GetLogger(typeof (EditCategory).FullName);

        /// <summary>
        /// Parsed afresh on every read; a missing or malformed CategoryID makes the Guid
        /// constructor throw, which the calling handler's catch turns into the generic error
        /// message.
        /// </summary>
        private Guid CategoryID
        {
            get { return new Guid(Request.QueryString["CategoryID"]); }
        }

        #region Web page event handlers

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The breadcrumb is rebuilt on every request, postbacks included, so it is not stacked
            // on top of the previous trail.
            Breadcrumb.Reset();
            Breadcrumb.Push(SessionData.CategoryName);
            Breadcrumb.Push("Rediger kategori");
            try
            {
                if (!SessionData.IsLoggedIn())
                {
                    Response.Redirect("~/LogIn.aspx", false);
                }
                else
                {
                    log.Debug("Page_Load() start");
                    // When the configuration hides the name field, focus goes to the description
                    // box instead, since the name box is not shown.
                    if (ConfigurationSettings.HideEditCategoryName)
                        SetFocus(txtDescription);
                    else SetFocus(txtCategoryName);
                    // Cleared on each request so a message from an earlier postback does not
                    // linger.
                    lblMessage.Text = string.Empty;

                    //We check if this is the first page load, then we load values from db
                    if (!IsPostBack)
                    {
                        LoadValues();
                    }
                    log.Debug("Page_Load() end");
                }
            }
            catch (Exception err)
            {
                log.Warn("[ERR1=D100] [ERR2=22006] [ERR3=33000] " + err.Message, err);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }

        #endregion

        #region Utility methods

        private void LoadValues()
        {
            log.Debug("LoadValues() start");

            //We find the current ReturnUrlOnConsumer row and populate the contorls.
            ConsumerService consumerService = new ConsumerService();

            Guid requestedCategoryId = new Guid(Request.QueryString["CategoryID"]);
            // Reads from the session's category dataset, so the form shows values saved earlier in
            // this session by lnkBtnSave_Click or restored by lnkBtnResetCategory_Click; a
            // category ID absent from that dataset gives null.
            eDocumentDataSet.eDocumentTemplateCategoryRow row = SessionData.CategoriesTemplatesDataSet.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(requestedCategoryId);

            if (row == null)
            {
                log.Warn("[ERR1=D100] [ERR2=22005] [ERR3=33000] No eDocumentTemplateCategoryRow found for the requested categoryid = " + requestedCategoryId);
                lblMessage.Text = "Fant ingen kategori med angitt ID.";
            }
            else
            {
                log.Info("Displaying category: " + requestedCategoryId + ", " + SessionData.CategoryName);
                txtCategoryName.Text = row.Caption;
                txtDescription.Text = row.Description;
                txtImageUrl.Text = row.ImageUrl;

                //We hide some of the fields if configuration says so
                if (ConfigurationSettings.HideEditCategoryName)
                {
                    txtCategoryName.Visible = lblCategoryName.Visible = false;
                    txtImageUrl.Visible = lblUrlToImage.Visible = false;
                    lblRecHeight.Visible = lblRecWidth.Visible = false;
                }

                log.Debug("LoadValues() end");
            }
        }

        private void SetFocus(WebControl webcontrol)
        {
            //Set session setting to indicate that we are about to reload
            string sJavaScript = JavaScriptRepository.SetControlFocus(webcontrol.ClientID);
            // Registered under one fixed key, so a page gets at most one focus script per request;
            // RegisterStartupScript ignores a second registration with the same key.
            this.Page.RegisterStartupScript("____SolnozoFocus", sJavaScript);
        }
        
        #endregion Utility methods

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }
        #endregion Web Form Designer generated code

        #region Web page event handlers

        protected void lnkBtnSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                ConsumerService consumerService = new ConsumerService();
                log.Debug("Invoking ConsumerService.UpdateConsumerOnEDocumentTemplateCategory()");
				// The server call comes first; the session row below is only updated once it
				// returns without throwing.
				consumerService.UpdateConsumerOnEDocumentTemplateCategory(SessionData.Consumer.ConsumerID, CategoryID, txtCategoryName.Text.Trim(), txtDescription.Text.Trim(), txtImageUrl.Text.Trim());
                log.Info("Saved ConsumerOnEDocumentTemplateCategory. Consumer = " + SessionData.Consumer.Username + " Category = " + CategoryID + ", " + SessionData.CategoryName);

                log.Debug("updating the row in the session dataset");
                // Mirroring the values into the session dataset lets Main.aspx and later
                // LoadValues calls show the new caption without reloading categories from the
                // server.
                eDocumentDataSet.eDocumentTemplateCategoryRow row = SessionData.CategoriesTemplatesDataSet.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(CategoryID);
                row.Caption = txtCategoryName.Text.Trim();
                row.Description = txtDescription.Text.Trim();
                row.ImageUrl = txtImageUrl.Text.Trim();
                

                log.Debug("Redirecting to Main.aspx");
                // Passing false keeps the redirect from ending the request with an exception
                // inside this try block.
                Response.Redirect("~/Main.aspx", false);
            }
            catch (Exception err)
            {
                log.Warn("[ERR1=D100] [ERR2=22008] [ERR3=33000] " + err.Message, err);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }

        /// <summary>
        /// Paints the label green for a success message; the error paths set only the text and
        /// leave the label's default colour.
        /// </summary>
        private void SetMessage(string message)
        {
            lblMessage.ForeColor = Color.Green;
            lblMessage.Text = message;
        }

        protected void lnkBtnResetCategory_Click(object sender, System.EventArgs e)
        {
            try
            {
                Guid categoryID = new Guid(Request.QueryString["CategoryID"]);
                ConsumerService consumerService = new ConsumerService();
				// Deleting the consumer's override is what restores the defaults on the server;
				// the fetch below only refreshes the session copy.
				consumerService.DeleteConsumerOnEDocumentTemplateCategory(SessionData.Consumer.ConsumerID, categoryID);
                log.Info("Deleted ConsumerOnEDocumentTemplateCategory. Consumer = " + SessionData.Consumer.Username + " Category = " + categoryID + ", " + SessionData.CategoryName);

                log.Debug("Getting category from server.");
                eDocumentDataSet dataSetFromServer = consumerService.GetEDocumentTemplateCategoryByEDocumentTemplateCategory(CategoryID);
                // When the server returns no category row, the session row keeps its current
                // values and the form reloads them unchanged.
                if (dataSetFromServer != null && dataSetFromServer.eDocumentTemplateCategory.Count != 0)
                {
                    log.Debug("Got category from server. Setting values into Session DataSet");
                    eDocumentDataSet.eDocumentTemplateCategoryRow row = SessionData.CategoriesTemplatesDataSet.eDocumentTemplateCategory.FindByeDocumentTemplateCategoryID(CategoryID);
                    row.Caption = dataSetFromServer.eDocumentTemplateCategory[0].Caption;
                    row.Description = dataSetFromServer.eDocumentTemplateCategory[0].Description;
                    row.ImageUrl = dataSetFromServer.eDocumentTemplateCategory[0].ImageUrl;
                }
                else
                {
                    log.Debug("No category returned from server.");
                }

                // LoadValues reads the session row just updated, so the form shows the restored
                // values.
                LoadValues();
                SetMessage("Standardverdier gjennopprettet.");
            }
            catch (Exception err)
            {
                log.Warn("[ERR1=D100] [ERR2=22007] [ERR3=33000] " + err.Message, err);
                lblMessage.Text = "En feil oppstod. Vennligst prøv igjen senere.";
            }
        }
        #endregion Web page event handlers
    }
}

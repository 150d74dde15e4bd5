/*
 * Renders one XML adapter as a single table row whose cells line up under the columns built by
 * AdapterHeader. In View mode the cells are HTML-encoded text plus delete and edit buttons; in
 * Edit mode they are textboxes plus save and cancel buttons and a message cell. ItemMode is kept
 * in control state, so on each postback the row is rebuilt in the mode it was last rendered in,
 * and the clicked button exists again to raise its Click. The edit, cancel and save handlers
 * change the mode and rebuild the cells. Save copies the textbox values into the wrapped adapter
 * and sends an update through ConsumerService; delete sends a delete request. Both then raise an
 * event that AdapterList passes on to the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Common.Logging;

using eDocument.Controls.FieldRelations;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using eDocument.Core;

namespace Solnozo.Administrator.Controls.FieldRelation.XmlAdapter
{
    /// <summary>
    /// This class load a XmlAdapter and displays its values.
    /// The control will append a table row as its root element with all the table cell within.
    /// </summary>
    internal sealed class Adapter : TableRow, INamingContainer
    {
        /// <summary>
        /// Raised from lnkSave_Click after the update call returns, before the row switches back to
        /// View mode.
        /// </summary>
        public event EventHandler ItemUpdated;
        /// <summary>
        /// Raised from the delete handler after the delete request has been sent.
        /// </summary>
        public event EventHandler ItemDeleted;

        /// <summary>
        /// Source of every value the row shows and the object save writes the edited values into.
        /// When it is null, CreateChildControls logs a warning and the row has no cells.
        /// </summary>
        private eDocument.Consumer.Service.XmlAdapter _innerAdapter;
        /// <summary>
        /// Set only by CreateEdit, so the Set*Message helpers do nothing while the row is in View
        /// mode or has not been built yet.
        /// </summary>
        private Label lblMessage;

        private static ILog log = LogManager.GetLogger(typeof(Adapter).FullName);

        /// <summary>
        /// The null check covers a row with no subscribers, because invoking a null event would
        /// throw.
        /// </summary>
        private void OnItemUpdated(EventArgs e)
        {
            if (ItemUpdated != null)
            {
                ItemUpdated(this, e);
            }
        }

        private void OnItemDeleted(EventArgs e)
        {
            if (ItemDeleted != null)
            {
                ItemDeleted(this, e);
            }
        }

        #region Public Properties

        /// <summary>
        /// Selects which builder CreateChildControls runs. Setting it does not rebuild the row, so
        /// each handler calls CreateChildControls itself after changing the mode.
        /// </summary>
        public ItemMode ItemMode
        {
            get
            {
                return this._itemMode;
            }

            set
            {
                this._itemMode = value;
            }
        }
        private ItemMode _itemMode = ItemMode.View;

        #endregion
        #region Constructors

        public Adapter(eDocument.Consumer.Service.XmlAdapter innerAdapter)
        {
            this._innerAdapter = innerAdapter;
        }
        #endregion

        #region ViewState
        /// <summary>
        /// Registering for control state has to happen during Init so that SaveControlState and
        /// LoadControlState run for this row. ItemMode then survives postbacks even when view state
        /// is turned off.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Page.RegisterRequiresControlState(this);

            base.OnInit(e);
        }

        /// <summary>
        /// The boxed enum returned here is what LoadControlState casts back on the next postback.
        /// </summary>
        protected override object SaveControlState()
        {
            return this._itemMode;
        }

        /// <summary>
        /// A null state leaves the field at its default of View.
        /// </summary>
        protected override void LoadControlState(object state)
        {
            if (state != null)
            {
                this._itemMode = (ItemMode)state;
            }
        }
        #endregion

        /// <summary>
        /// Maps a dependent XPath to its cell position so values line up under the header columns.
        /// The base 4 counts the name, item XPath, key value and key caption cells, plus one when a
        /// parent relation adds its column. Example: with a parent relation and a match at
        /// dependent field 1, the index is 4 + 1 + 1 = 6. Dependent fields that are field relations
        /// have no column and are not counted. Names are compared case-sensitively.
        /// Returns -1 when no field matches.
        /// </summary>
        private int GetIndexOfDependentValue(DependentXPath dependentValue)
        {
            int index = 4;

            if (SessionData.FieldRelation.ParentFieldRelation != null)
                index++;

            if (SessionData.FieldRelation != null)
            {
                if (SessionData.FieldRelation.DependentFields != null && SessionData.FieldRelation.DependentFields.Count != 0)
                {
                    for (int i = 0; i < SessionData.FieldRelation.DependentFields.Count; i++)
                    {
                        if (SessionData.FieldRelation.DependentFields[i] != null)
                        {
                            if (string.Compare(SessionData.FieldRelation.DependentFields[i].Field.Name, dependentValue.Name, false) == 0)
                            {
                                return index;
                            }
                            if (AdapterHeader.HasColumn(i))
                                index++;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Builds the cells for the current ItemMode. The edit, cancel and save handlers call it
        /// again on a row that already has cells. Any mode other than View or Edit throws.
        /// </summary>
        protected override void CreateChildControls()
        {
            try
            {
                // Clearing first keeps a rebuild from adding a second set of cells after the old
                // ones, which would also push the dependent-field indexes out of line.
                this.Controls.Clear();
                base.CreateChildControls();

                if (_innerAdapter != null)
                {
                    if (this.ItemMode == ItemMode.View)
                    {
                        this.CreateView();
                    }
                    else if (this.ItemMode == ItemMode.Edit)
                    {
                        this.CreateEdit();
                    }
                    else
                        throw new Exception("Unsupported ItemMode.");
                }
                else
                {
                    // A row with no adapter is left empty rather than failing the page.
                    log.Warn("No innerItem found.");
                }
            }
            catch
            {
                // The exception is rethrown unchanged, so it reaches the page's own error
                // handling.
                throw;
            }

        }

        /// <summary>
        /// Adds cells in the header's column order: name, item XPath, optional parent XPath, key
        /// value, key caption, dependent columns, XML source, namespaces, then one cell that holds
        /// both buttons.
        /// </summary>
        private void CreateView()
        {
            // Name column
            TableCell tc = new TableCell();
            tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.Name);
            this.Cells.Add(tc);

            // ItemXPath
            tc = new TableCell();
            tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.ItemXPath);
            this.Cells.Add(tc);

            // XPath Parent
            if (SessionData.FieldRelation.ParentFieldRelation != null)
            {
                // XPath Parent
                tc = new TableCell();
                // This cell exists only when the session relation has a parent, which is the same
                // condition AdapterHeader uses for its parent column.
                tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.XPathParent);
                this.Cells.Add(tc);
            }

            // Key Value
            if (this._innerAdapter.KeyXPath != null)
            {
                // XPathValue
                tc = new TableCell();
                // Every cell from here on, including both buttons, depends on KeyXPath. An adapter
                // without it shows only the name, item XPath and parent cells, and cannot be
                // edited or deleted from this row.
                tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.KeyXPath.XPathValue);
                this.Cells.Add(tc);

                // XPathCaption
                tc = new TableCell();
                tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.KeyXPath.XPathCaption);
                this.Cells.Add(tc);

                // Dependent HcFields
                if (this._innerAdapter.DependentXPath != null && this._innerAdapter.DependentXPath.Length != 0)
                {
                    // Create cells, one per dependent column of the header
                    for (int i = 0; i < SessionData.FieldRelation.DependentFields.Count; i++)
                    {
                        // The empty cells are created first so that GetIndexOfDependentValue can
                        // address them by position. They follow the same HasColumn rule as the
                        // header, so there is one cell for each header column.
                        if (AdapterHeader.HasColumn(i))
                        {
                            tc = new TableCell();
                            this.Cells.Add(tc);
                        }
                    }

                    // Adding dependent HcFields.
                    for (int i = 0; i < this._innerAdapter.DependentXPath.Length; i++)
                    {
                        if (this._innerAdapter.DependentXPath[i] != null)
                        {
                            // A value whose name matches no session dependent field gives -1 and
                            // is logged instead of written.
                            int index = this.GetIndexOfDependentValue(this._innerAdapter.DependentXPath[i]);
                            if (index != -1)
                            {
                                // The index comes from the session's dependent field order, not
                                // this adapter's array order; the cells above are made in that order.
                                tc = this.Cells[index];
                                tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.DependentXPath[i].XPath);
                            }
                            else
                                log.Warn("Unable to find index for dependentXPath = " + this._innerAdapter.DependentXPath[i].Name);
                        }
                    }
                }
                else
                {
                    log.Debug("No dependentXPath for item.");
                }

                // xmlsource
                tc = new TableCell();
                // Added after the dependent cells, so it sits under the header's XML source
                // column.
                tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.XmlSource);
                this.Cells.Add(tc);

                // xmlnamespaces
                tc = new TableCell();
                tc.Text = HttpUtility.HtmlEncode(this._innerAdapter.XmlNamespaces);
                this.Cells.Add(tc);

                // Delete button
                ImageButton lnk = new ImageButton();
                // Only Click is wired, so one click sends one delete request.
                lnk.Click += new ImageClickEventHandler(lnkDelete_Click);
                lnk.ToolTip = "Slett";
                lnk.AlternateText = "Slett";
                lnk.ImageUrl = "~/Images/icons/slett.gif";
                // Fixed IDs are unique per row because the row is a naming container. The button
                // must be recreated with the same ID on postback for its Click to be raised.
                lnk.ID = "lnkDelete";
                // Both buttons post back without running the page's validators.
                lnk.CausesValidation = false;
            
                // The edit button goes into this same cell further down, so the row has one action
                // cell, which matches the header's spacer column.
                tc = new TableCell();
                tc.Controls.Add(lnk);
                this.Cells.Add(tc);

                // Edit button
                lnk = new ImageButton();
                lnk.Click += new ImageClickEventHandler(lnkEdit_Click);
                lnk.ToolTip = "Endre";
                lnk.AlternateText = "Endre";
                lnk.CausesValidation = false;
                lnk.ImageUrl = "~/Images/icons/endre.gif";
                lnk.ID = "lnkEdit";
                // The non-breaking spaces separate the two icons inside the shared cell.
                tc.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
                tc.Controls.Add(lnk);
            }
            else
            {
                log.Warn("No KeyXPath found in innerAdapter.");
            }
        }

        /// <summary>
        /// Builds the same column layout as CreateView, but with textboxes. lnkSave_Click finds
        /// each textbox by its ID to know which adapter property it edits, so the IDs here and the
        /// checks there must stay in step.
        /// </summary>
        private void CreateEdit()
        {
            // Name column
            TableCell tc = new TableCell();
            TextBox tb = new TextBox();
            // The leading underscores keep these IDs apart from the numeric IDs given to
            // dependent-field textboxes, which save treats as the fallback case.
            tb.ID = "___name";
            tb.Text = this._innerAdapter.Name;
            tb.Width = Unit.Percentage(100);
            tc.Controls.Add(tb);

            this.Cells.Add(tc);

            // ItemXPath
            tc = new TableCell();
            tb = new TextBox();
            tb.ID = "___itemxpath";
            tb.Text = this._innerAdapter.ItemXPath;
            tb.Width = Unit.Percentage(100);
            tc.Controls.Add(tb);

            this.Cells.Add(tc);

            // XPath Parent
            if (SessionData.FieldRelation.ParentFieldRelation != null)
            {
                tc = new TableCell();
                tb = new TextBox();
                // This ID is present only when a parent relation exists, so save sets XPathParent
                // only in that case.
                tb.ID = "___xpathparent";
                tb.Text = this._innerAdapter.XPathParent;
                tb.Width = Unit.Percentage(100);
                tc.Controls.Add(tb);

                this.Cells.Add(tc);
            }

            // Key Value
            if (this._innerAdapter.KeyXPath != null)
            {
                // XPathValue
                tc = new TableCell();
                tb = new TextBox();
                tb.ID = "___keyxpathvalue";
                tb.Text = this._innerAdapter.KeyXPath.XPathValue;
                tb.Width = Unit.Percentage(100);
                tc.Controls.Add(tb);
                this.Cells.Add(tc);

                // XPathCaption
                tc = new TableCell();
                tb = new TextBox();
                tb.ID = "___keyxpathcaption";
                tb.Text = this._innerAdapter.KeyXPath.XPathCaption;
                tb.Width = Unit.Percentage(100);
                tc.Controls.Add(tb);
                this.Cells.Add(tc);

                // Dependent HcFields
                if (this._innerAdapter.DependentXPath != null && this._innerAdapter.DependentXPath.Length != 0)
                {
                    // Create cells, one per dependent column of the header
                    for (int i = 0; i < SessionData.FieldRelation.DependentFields.Count; i++)
                    {
                        // These placeholders use the same HasColumn rule as CreateView, so the
                        // positions returned by GetIndexOfDependentValue also hold in Edit mode.
                        if (AdapterHeader.HasColumn(i))
                        {
                            tc = new TableCell();
                            this.Cells.Add(tc);
                        }
                    }

                    // Adding dependent HcFields.
                    for (int i = 0; i < this._innerAdapter.DependentXPath.Length; i++)
                    {
                        if (this._innerAdapter.DependentXPath[i] != null)
                        {
                            int index = this.GetIndexOfDependentValue(this._innerAdapter.DependentXPath[i]);
                            if (index != -1)
                            {
                                tc = this.Cells[index];

                                tb = new TextBox();
                                // The ID is this textbox's position in the adapter's
                                // DependentXPath array, not its column position. Save parses it
                                // back: a textbox with ID "2" writes to DependentXPath[2], even if
                                // that value sits in the header's first dependent column.
                                tb.ID = i.ToString();
                                tb.Text = this._innerAdapter.DependentXPath[i].XPath;
                                tb.Width = Unit.Percentage(100);
                                tc.Controls.Add(tb);
                            }
                            else
                                log.Warn("Unable to find index for dependentValue = " + this._innerAdapter.DependentXPath[i].Name);
                        }
                    }
                }
                else
                {
                    log.Debug("No dependentValue for item.");
                }

                // URL
                tc = new TableCell();
                tb = new TextBox();
                tb.ID = "___xmlurl";
                tb.Text = this._innerAdapter.XmlSource;
                tb.Width = Unit.Percentage(100);
                tc.Controls.Add(tb);
                this.Cells.Add(tc);

                // Namespaces
                tc = new TableCell();
                tb = new TextBox();
                tb.ID = "___xmlnamespaces";
                tb.Text = this._innerAdapter.XmlNamespaces;
                // MaxLength limits what the browser lets the user type into the namespaces box.
                // The cell is fixed to the same 200 pixels as the box.
                tb.Width = Unit.Pixel(200);
                tb.MaxLength = 2000;
                tc.Width = Unit.Pixel(200);
                tc.Controls.Add(tb);
                this.Cells.Add(tc);

                // Save button
                ImageButton lnk = new ImageButton();
                // Save and cancel share one action cell, in the same way as delete and edit in
                // View mode.
                lnk.Click += new ImageClickEventHandler(lnkSave_Click);
                lnk.AlternateText = "Lagre";
                lnk.ToolTip = "Lagre";
                lnk.ImageUrl = "~/Images/icons/lagre.gif";
                lnk.CausesValidation = false;
                lnk.ID = "lnkSave";
                tc = new TableCell();
                tc.Controls.Add(lnk);
                this.Cells.Add(tc);

                // Cancel button
                lnk = new ImageButton();
                lnk.Click += new ImageClickEventHandler(lnkCancel_Click);
                lnk.ToolTip = "Avbryt";
                lnk.AlternateText = "Avbryt";
                lnk.ImageUrl = "~/Images/icons/avbryt.gif";
                lnk.CausesValidation = false;
                lnk.ID = "lnkCancel";
                tc.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
                tc.Controls.Add(lnk);

                // Messages
                tc = new TableCell();
                // This message cell is one cell beyond the columns that AdapterHeader creates.
                this.lblMessage = new Label();
                this.lblMessage.Text = string.Empty;
                tc.Controls.Add(this.lblMessage);
                tc.BackColor = System.Drawing.Color.Transparent;
                this.Cells.Add(tc);
            }
            else
            {
                log.Warn("No KeyValue found in innerItem.");
            }
        }

        /// <summary>
        /// All four message helpers write to the same label and differ only in colour: green here,
        /// red for errors and orange-red for warnings.
        /// </summary>
        private void SetOkMessage(string message)
        {
            if (this.lblMessage != null)
            {
                this.lblMessage.ForeColor = System.Drawing.Color.Green;
                this.lblMessage.Text = message;
            }
        }

        private void SetErrorMessage(string message)
        {
            if (this.lblMessage != null)
            {
                this.lblMessage.ForeColor = System.Drawing.Color.Red;
                this.lblMessage.Text = message;
            }
        }

        private void SetWarnMessage(string message)
        {
            if (this.lblMessage != null)
            {
                this.lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
                this.lblMessage.Text = message;
            }
        }

        /// <summary>
        /// Empties the text but keeps the last colour, and the next Set*Message call sets a new
        /// one.
        /// </summary>
        private void ClearMessage()
        {
            if (this.lblMessage != null)
            {
                this.lblMessage.Text = string.Empty;
            }
        }

        /// <summary>
        /// Sends the delete request for this adapter's ID and tells the owner. The row itself is
        /// not rebuilt or removed here, so the owner has to refresh the list.
        /// </summary>
        private void lnkDelete_Click(object sender, ImageClickEventArgs e)
        {
            log.Debug("lnkDelete_Click() start");

            log.Debug("Setting ItemMode = ItemMode.View");
            // Setting View before the request means control state records View even if the owner
            // keeps this row.
            this.ItemMode = ItemMode.View;

            DeleteXmlAdapterRequest request = new DeleteXmlAdapterRequest();
            request.XmlIntegrationDataAdapterID = this._innerAdapter.XmlIntegrationDataAdapterID;

            eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
            consumerService.DeleteXmlAdapter(request);

            // Raised only after DeleteXmlAdapter returns. An exception from the service call
            // leaves this handler before the event is raised.
            this.OnItemDeleted(new EventArgs());

            log.Debug("lnkDelete_Click() end");
        }

        /// <summary>
        /// Switches the row to textboxes. The mode is saved in control state, so on the next
        /// postback the row rebuilds in Edit mode and the save or cancel click and the posted
        /// textbox values can be matched to recreated controls.
        /// </summary>
        private void lnkEdit_Click(object sender, ImageClickEventArgs e)
        {
            log.Debug("lnkEdit_Click() start");

            log.Debug("Setting ItemMode = ItemMode.Edit");
            this.ItemMode = ItemMode.Edit;

            // Rebuilding at once lets the edit controls render in this same response.
            this.CreateChildControls();

            log.Debug("lnkEdit_Click() end");
        }

        /// <summary>
        /// Copies every textbox value into the wrapped adapter, sends the update, and on success
        /// raises ItemUpdated and returns the row to View mode. Any exception is logged and shown
        /// in the message label, and the row stays in Edit mode.
        /// </summary>
        private void lnkSave_Click(object sender, ImageClickEventArgs e)
        {
            string keyValue = "[]";

            try
            {
                log.Debug("lnkSave_Click() start");

                bool innerItemIsPersistent = false;
                UpdateXmlAdapterRequest request = new UpdateXmlAdapterRequest();
                // The request carries the wrapped adapter itself, and the loop below writes the
                // edited values onto that adapter.
                request.XmlAdapter = this._innerAdapter;

                // Iterate over cells
                for (int i = 0; i < this.Cells.Count; i++)
                {
                    // Get controls within cell
                    for (int j = 0; j < this.Cells[i].Controls.Count; j++)
                    {
                        // The cast skips labels, literals and image buttons, so only textboxes
                        // created by CreateEdit are read.
                        TextBox tb = this.Cells[i].Controls[j] as TextBox;

                        if (tb != null)
                        {
                            if (tb.ID == "___name")
                            {
                                // Name
                                request.XmlAdapter.Name = tb.Text;
                            }
                            else if (tb.ID == "___itemxpath")
                            {
                                request.XmlAdapter.ItemXPath = tb.Text;
                            }
                            else if (tb.ID == "___keyxpathvalue")
                            {
                                // The key textboxes are created only when KeyXPath is not null, so
                                // this line is reached only in that case.
                                request.XmlAdapter.KeyXPath.XPathValue = tb.Text;
                            }
                            else if (tb.ID == "___keyxpathcaption")
                            {
                                request.XmlAdapter.KeyXPath.XPathCaption = tb.Text;
                            }
                            else if (tb.ID == "___xmlurl")
                            {
                                request.XmlAdapter.XmlSource = tb.Text;
                            }
                            else if (tb.ID == "___xmlnamespaces")
                            {
                                request.XmlAdapter.XmlNamespaces = tb.Text;
                            }
                            else if (tb.ID == "___xpathparent")
                            {
                                request.XmlAdapter.XPathParent = tb.Text;
                            }
                            else
                            {
                                // Any textbox ID not matched above is taken as a DependentXPath
                                // index from CreateEdit. A non-numeric ID throws a FormatException
                                // here, which the catch below reports.
                                int iDependentValue = Convert.ToInt32(tb.ID);
                                DependentXPath dependentValue = this._innerAdapter.DependentXPath[iDependentValue];
                                dependentValue.XPath = tb.Text;
                            }
                        }
                    }
                }

                if (!innerItemIsPersistent)
                {
                    log.Debug("Found changes. Persisting data.");

                    eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
                    // If this call throws, the event, the mode change and the rebuild below are
                    // all skipped.
                    consumerService.UpdateXmlAdapter(request);

                    this.SetOkMessage("Verdi lagret.");
                    this.OnItemUpdated(new EventArgs());
                    log.Debug("Setting ItemMode = ItemMode.View");
                    this.ItemMode = ItemMode.View;
                    // The rebuild replaces the cells, the label that SetOkMessage has just filled
                    // among them.
                    this.CreateChildControls();
                }

                log.Debug("lnkSave_Click() end");
            }
            catch (Exception ex)
            {
                // The entry records the current user and the FieldRelationID query-string value
                // with the exception message.
                log.Error("[ERR1=D100] [ERR2=22023] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "], FieldRelationID =  " + HttpContext.Current.Request.QueryString["FieldRelationID"] + ex.Message, ex);

                // The message is checked for the name of a unique index, so a duplicate-key
                // failure gets its own message. Every other failure shows the raw exception
                // message.
                if (ex.Message != null && ex.Message.IndexOf("IX_KeyValue_FieldRelationName_SubscriptionID_FieldValue") != -1)
                {
                    this.SetErrorMessage("Felt med nøkkelverdi '" + keyValue + "' finnes allerede.");
                }
                else
                {
                    this.SetErrorMessage("En feil oppstod: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns to View and rebuilds from the wrapped adapter. Typed values are dropped, because
        /// only lnkSave_Click copies them.
        /// </summary>
        private void lnkCancel_Click(object sender, ImageClickEventArgs e)
        {
            log.Debug("lnkCancel_Click() start");

            log.Debug("Setting ItemMode = ItemMode.View");
            this.ItemMode = ItemMode.View;

            this.CreateChildControls();

            log.Debug("lnkCancel_Click() end");
        }

        /// <summary>
        /// Same behaviour as lnkDelete_Click, which is the handler the delete button is wired to.
        /// </summary>
        private void lnkDelete_Command(object sender, CommandEventArgs e)
        {
            log.Debug("lnkDelete_Click() start");

            log.Debug("Setting ItemMode = ItemMode.View");
            this.ItemMode = ItemMode.View;

            DeleteXmlAdapterRequest request = new DeleteXmlAdapterRequest();
            request.XmlIntegrationDataAdapterID = this._innerAdapter.XmlIntegrationDataAdapterID;

            eDocument.Consumer.ConsumerService consumerService = new eDocument.Consumer.ConsumerService();
            consumerService.DeleteXmlAdapter(request);

            this.OnItemDeleted(new EventArgs());

            log.Debug("lnkDelete_Click() end");

        }
    }
}

/*
 * Builds a form for entering one new key value of the session's field relation, with its dependent
 * field values and an optional start and end date, and sends it to the consumer service as a
 * single integration item. CreateChildControls lays out a table of text boxes and records each box
 * in _controls. lnkCreateItem_Click walks _controls in that same order, so it meets the key boxes
 * first, then validates them and fills one KeyValue plus a DependentValue list. A successful call
 * raises ItemCreated, and service errors raise ItemEvent or show a duplicate-key message.
 * Validation errors stay in red labels beside the boxes, and calendar visibility is carried across
 * postbacks in control state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Collections;
using System.Xml;
using Common.Logging;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using eDocument.Controls.FieldRelations;
using eDocument.Core.Util;


namespace Solnozo.Administrator.Controls.FieldRelation
{
	internal sealed class CreateItem : WebControl , INamingContainer
	{
	    private static readonly ILog log = LogManager.GetLogger(typeof(CreateItem).FullName);
        private Label lblMissingKeyField;
        private Label lblInvalidFromDate;
        private Label lblInvalidToDate;
        /// <summary>
        /// Whether each calendar is shown. The flags are kept in control state so a toggle survives
        /// postbacks, and CreateChildControls reads them when it builds the calendars.
        /// </summary>
        private bool _cldFromVisible = false;
        private bool _cldToVisible = false;
        /// <summary>
        /// Every text box in creation order. lnkCreateItem_Click and lnkEmptyItem_Click walk this
        /// list instead of searching the control tree, and the create handler depends on the order.
        /// </summary>
        private ArrayList _controls;
	    private TextBox txtFromDate;
        private TextBox txtToDate;
        private Calendar cldFrom;
        private Calendar cldTo;
        /// <summary>
        /// Raised only after the service call has returned without an exception.
        /// </summary>
        public event System.EventHandler ItemCreated;
        /// <summary>
        /// Raised with a failure flag and the exception text when creation fails for any reason
        /// other than a duplicate key value.
        /// </summary>
        public event ItemEventHandler ItemEvent;

        private void OnItemCreated(EventArgs e)
        {
            if (ItemCreated != null)
            {
                this.ItemCreated(this, e);
            }
        }

        private void OnItemEvent(ItemEventArgs e)
        {
            if (ItemEvent != null)
            {
                this.ItemEvent(this, e);
            }
        }		

        public CreateItem()
        {

        }

        protected override void OnInit(EventArgs e) //ControlState
        {
            // Without this registration ASP.NET does not call SaveControlState and
            // LoadControlState for this control, so the calendar flags would fall back to hidden
            // on each postback.
            Page.RegisterRequiresControlState(this); //ControlState
            base.OnInit(e); //ControlState
        }

        protected override object SaveControlState()
        {
            // Slot 0 holds the from-calendar flag and slot 1 the to-calendar flag.
            // LoadControlState reads the same slots, so both methods must change together.
            object[] state = new object[2];
            state[0] = _cldFromVisible;
            state[1] = _cldToVisible;

            return state;
        }

        protected override void LoadControlState(object state)
        {
            if (state != null)
            {
                object[] stateArray = (object[])state;
                _cldFromVisible = (bool)stateArray[0];
                _cldToVisible = (bool)stateArray[1];

            }
        }

        /// <summary>
        /// One row per text box: the key field (value and caption with two key-value fields,
        /// caption alone otherwise), each dependent field, the dates with their calendars, then the
        /// buttons. The value box must come right before the caption box in _controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Created anew on each call, so the list holds only the boxes of the current control
            // tree.
            _controls = new ArrayList();
            lblMissingKeyField = new Label();
            lblInvalidFromDate = new Label();
            lblInvalidToDate = new Label();
            lblMissingKeyField.ForeColor = System.Drawing.Color.Red;
            lblInvalidFromDate.ForeColor = System.Drawing.Color.Red;
            lblInvalidToDate.ForeColor = System.Drawing.Color.Red;

            Table table = new Table();
            this.Controls.Add(table);

            FieldWrapper keyField = SessionData.FieldRelation.KeyField;
            // With two key-value fields, the key gets a value box whose ID is the field's
            // InnerGuid and a caption box with the suffix _caption. Otherwise only the caption box
            // exists, and its text is used as both value and caption when the item is saved.
            if (ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer))
            {
                AddTextBoxRow(table, keyField.Caption + " verdi", keyField.Field.InnerGuid);
                AddTextBoxRow(table, keyField.Caption + " ledetekst", keyField.Field.InnerGuid + "_caption", lblMissingKeyField);
            }
            else
            {
                AddTextBoxRow(table, keyField.Caption, keyField.Field.InnerGuid + "_caption", lblMissingKeyField);
            }

            if (SessionData.FieldRelation.DependentFields != null)
            {
                foreach (DependentField df in SessionData.FieldRelation.DependentFields)
                {
                    // Nested field relations get their values on their own page.
                    if (df.Field is eDocument.Controls.FieldRelations.FieldRelation)
                        continue;
                    AddTextBoxRow(table, df.Caption, df.Field.Name);
                }
            }

            // The calendar button only flips the visibility flag. A picked date is written into
            // the matching text box by the SelectionChanged handlers.
            Button btnShowHideFromCalendar = new Button();
            btnShowHideFromCalendar.Text = "Kalender";
            btnShowHideFromCalendar.Click += new EventHandler(btnShowHideFromCalendar_Click);
            cldFrom = new Calendar();
            cldFrom.Visible = _cldFromVisible;
            cldFrom.SelectionChanged += new EventHandler(cldFrom_SelectionChanged);
            // lnkCreateItem_Click matches the IDs ___from and ___to to read the dates, so both
            // places must use the same IDs. MaxLength 10 fits a DD.MM.YYYY date.
            txtFromDate = AddTextBoxRow(table, "Fra dato", "___from", btnShowHideFromCalendar, lblInvalidFromDate, cldFrom);
            txtFromDate.MaxLength = 10;

            Button btnShowHideToCalendar = new Button();
            btnShowHideToCalendar.Text = "Kalender";
            btnShowHideToCalendar.Click += new EventHandler(btnShowHideToCalendar_Click);
            cldTo = new Calendar();
            cldTo.Visible = _cldToVisible;
            cldTo.SelectionChanged += new EventHandler(cldTo_SelectionChanged);
            txtToDate = AddTextBoxRow(table, "Til dato", "___to", btnShowHideToCalendar, lblInvalidToDate, cldTo);
            txtToDate.MaxLength = 10;

            LinkButton lnkCreateItem = new LinkButton();
            lnkCreateItem.Text = "[Opprett]";
            lnkCreateItem.Click += new EventHandler(lnkCreateItem_Click);
            LinkButton lnkEmptyItem = new LinkButton();
            lnkEmptyItem.Text = "[Tøm]";
            lnkEmptyItem.Click += new EventHandler(lnkEmptyItem_Click);
            // The last row has an empty first cell, so the links sit in the same column as the
            // text boxes.
            TableRow tr = new TableRow();
            table.Rows.Add(tr);
            tr.Cells.Add(new TableCell());
            tr.Cells.Add(new TableCell());
            tr.Cells[1].Controls.Add(lnkCreateItem);
            tr.Cells[1].Controls.Add(new LiteralControl("&nbsp;"));
            tr.Cells[1].Controls.Add(lnkEmptyItem);
        }

        /// <summary>
        /// Puts the caption, the text box and any extra controls in three cells. The caption is
        /// HTML-encoded because TableCell.Text is rendered as raw markup. The box is added to
        /// _controls as its row is made, so list order matches row order.
        /// </summary>
        private TextBox AddTextBoxRow(Table table, string caption, string id, params Control[] extra)
        {
            TextBox txt = new TextBox();
            txt.ID = id;
            txt.Width = Unit.Pixel(300);
            _controls.Add(txt);

            TableRow tr = new TableRow();
            table.Rows.Add(tr);
            tr.Cells.Add(new TableCell());
            tr.Cells.Add(new TableCell());
            tr.Cells.Add(new TableCell());
            tr.Cells[0].Text = HttpUtility.HtmlEncode(caption);
            tr.Cells[1].Controls.Add(txt);
            foreach (Control c in extra) tr.Cells[2].Controls.Add(c);
            return txt;
        }

		private void lnkCreateItem_Click(object sender, EventArgs e)
		{
		    // This placeholder appears in the duplicate-key message if the failure happens before
		    // the key value is read.
		    string newKeyValue = "[]";
			try
			{
                // Først nøkkelverdi feltet, deretter fra og til, og et ekstra felt for ledetekstk.v. hvis 2 kvf settes i web.config  
                this.lblMissingKeyField.Text = string.Empty;
                this.lblInvalidFromDate.Text = string.Empty;
                this.lblInvalidToDate.Text = string.Empty;

				CreateIntegrationItemRequest request = new CreateIntegrationItemRequest();
                request.IntegrationItem = new IntegrationItem[1];
			    IntegrationItem ii = new IntegrationItem();
			    request.IntegrationItem[0] = ii;
                ii.KeyValue = new KeyValue();

                // Collects a DependentValue for every box that is neither a key box nor a date
                // box.
                ArrayList tmpArrayList = new ArrayList();
				bool isKeyFieldCompleted = true;

                // The loop finds the key by the ID of its first box: the value box when there are
                // two key-value fields, and the caption box otherwise.
                string keyValueFieldName = SessionData.FieldRelation.KeyField.Field.InnerGuid;

                if (!ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer)) 
                    keyValueFieldName += "_caption"; // Henter Ledetekst (k.v.) eksterminert i solnozo

				for (int i = 0; i < _controls.Count; i++)
				{
					if (_controls[i] is TextBox)
					{
						TextBox txt = _controls[i] as TextBox;
                        if (txt.ID == keyValueFieldName) 
						{
                            TextBox tb1 = _controls[i] as TextBox;
                            // With two key-value fields, this steps past the value box, so tb2 is
                            // the caption box and the caption is not handled again as a dependent
                            // field. With one key-value field, tb1 and tb2 are the same caption
                            // box.
                            if (ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer)) i++;
                            TextBox tb2 = _controls[i] as TextBox;

                            // Example with two key-value fields: value A1 with an empty caption
                            // fails at the caption check, and an empty value fails first so the
                            // caption is not checked. With one key-value field only the caption
                            // check runs.
                            if (ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer) &&
                                string.IsNullOrEmpty(tb1.Text))
						    {
						        lblMissingKeyField.Text = "Du må angi verdi for " + SessionData.FieldRelation.KeyField.Caption;
						        isKeyFieldCompleted = false;
						    }
                            else if (string.IsNullOrEmpty(tb2.Text))
                            {
                                lblMissingKeyField.Text = "Du må angi ledetekst for " + SessionData.FieldRelation.KeyField.Caption;
                                isKeyFieldCompleted = false;
                            }
                            else
						    {
						        try
						        {
						            // The element is never added to the document. Creating it only
						            // makes XmlDocument throw when the name NamingUtil builds from
						            // the matched key box's text is not a valid XML name, and the
						            // catch below turns that exception into a message.
						            XmlDocument tempDocument = new XmlDocument();
						            tempDocument.CreateElement(NamingUtil.Instance.GetName(txt.Text));

						            newKeyValue = tb1.Text;

						            ii.KeyValue.CreatedByConsumerID = SessionData.Consumer.ConsumerID;
						            ii.KeyValue.eDocumentTemplateID = SessionData.eDocumentTemplateID;
						            ii.KeyValue.FieldCaption = tb2.Text;
						            ii.KeyValue.FieldValue = newKeyValue;
						            ii.KeyValue.FieldRelationID = Guid.Empty;
						            ii.KeyValue.FieldRelationName = SessionData.FieldRelation.Name;
						            // A fresh ID is made here so that every dependent value can be
						            // linked to it after the loop.
						            ii.KeyValue.KeyValueID = Guid.NewGuid();
						            ii.KeyValue.SubscriptionID = SessionData.SubscriptionID;
						            // A ParentKeyValueID in the query string places the new value
						            // under that parent. An absent or empty value means there is
						            // no parent.
						            ii.KeyValue.ParentKeyValueID = string.IsNullOrEmpty(Page.Request.QueryString["ParentKeyValueID"]) ? Guid.Empty : new Guid(Page.Request.QueryString["ParentKeyValueID"]);
						            if (SessionData.UseSpecificSortSequence)
						            {
						                // Puts the new item after the existing ones: with 3 items
						                // already in the session, it gets sequence 3.
						                ii.KeyValue.Sequence = SessionData.IntegrationItems.Count;
						            }
						        }
						        catch (Exception ex)
						        {
						            StringBuilder sb = new StringBuilder();
						            sb.Append(SessionData.FieldRelation.KeyField.Caption);
						            sb.Append(" inneholder et eller flere ugyldige tegn: ");
						            bool errorFound = false;
						            string errorChar = "";

						            // Takes the single character after the first quote in the
						            // exception message, provided a second quote follows. For
						            // example, a message containing 'x' gives errorChar x, and a
						            // message with no quoted part is shown whole. Both are
						            // HTML-encoded because the label renders its text as markup.
						            int pos = ex.Message.IndexOf("'");
						            if (pos != -1)
						            {
						                int pos2 = ex.Message.IndexOf("'", pos + 1);
						                if (pos2 != -1 && pos2 > pos)
						                {
						                    errorChar = ex.Message.Substring(pos + 1, 1);
						                    errorFound = true;
						                }
						            }

						            if (errorFound)
						            {
						                sb.Append(HttpUtility.HtmlEncode(errorChar));
						            }
						            else
						            {
						                sb.Append(HttpUtility.HtmlEncode(ex.Message));
						            }

						            isKeyFieldCompleted = false;
						            lblMissingKeyField.Text = sb.ToString();
						        }
						    }
						}
                        else if (txt.ID == "___from")
						{
							// An empty date box leaves StartDate unset. A filled box is parsed
							// with the current culture and stored as that culture's date string.
							if (txt.Text.Length > 0)
							{
								try 
								{
									ii.KeyValue.StartDate = Convert.ToDateTime(txt.Text).ToString();
								}
								catch (FormatException)
								{
									lblInvalidFromDate.Text = "Ugyldig dato. Dato skal være på formatet DD.MM.YYYY.";
									isKeyFieldCompleted = false;
								}
							}
						}
						else if (txt.ID == "___to")
						{
							if (txt.Text.Length > 0)
							{
								try
								{
								    ii.KeyValue.EndDate = Convert.ToDateTime( txt.Text ).ToString();
								}
								catch (FormatException)
								{
								    lblInvalidToDate.Text = "Ugyldig dato. Dato skal være på formatet DD.MM.YYYY.";
								    isKeyFieldCompleted = false;
								}
							}
						}
						else
						{
							// Any other box is a dependent field, and its ID is the field name.
							DependentValue dv = new DependentValue();
							dv.DependentValueID = Guid.NewGuid();
							dv.FieldName = txt.ID;
							dv.FieldValue = txt.Text;
							// Key boxes come before dependent boxes in _controls, so when the
							// relation names a KeyValueField, that box's text overrides the
							// FieldValue set in the key branch.
							if (SessionData.FieldRelation.KeyValueField != null)
							{
								if (txt.ID == SessionData.FieldRelation.KeyValueField.Name)
								{
									ii.KeyValue.FieldValue = txt.Text;
								}
							}
							tmpArrayList.Add(dv);
						}
					}
				}				

				// Nothing is sent if any key or date check failed; the messages already placed in
				// the labels show what went wrong.
				if (isKeyFieldCompleted)
				{

				    // KeyValueIDs are filled after the loop, once the key branch has created the
				    // ID. With no dependent boxes, DependentValue stays unset.
				    if (tmpArrayList.Count > 0)
				    {
				        ii.DependentValue = (eDocument.Consumer.Service.DependentValue[]) tmpArrayList.ToArray(
				            typeof (eDocument.Consumer.Service.DependentValue));
				        for (int i = 0; i < ii.DependentValue.Length; i++)
				        {
				            ii.DependentValue[i].KeyValueID = ii.KeyValue.KeyValueID;
				        }
				    }

				    ConsumerService proxy = new ConsumerService();
				    proxy.CreateIntegrationItem(request);

				    // Reached only when CreateIntegrationItem returns normally; a service
				    // exception goes straight to the catch below.
				    OnItemCreated(new EventArgs());
				}
				else
				{
					// Valideringsfeilmeldinger vises i kontrollen
				}
			}
			catch (Exception ex)
			{
			    log.Error("[ERR1=D100] [ERR2=22022] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "], FieldRelationID =  " + HttpContext.Current.Request.QueryString["FieldRelationID"] + ex.Message, ex);
                // An exception whose message names the unique index on field relation name,
                // subscription and field value is shown as a duplicate-key message in the key
                // label instead of raising ItemEvent.
                if (ex.Message != null && ex.Message.IndexOf("IX_KeyValue_FieldRelationName_SubscriptionID_FieldValue") != -1)
                {
                    lblMissingKeyField.Text = "Felt med nøkkelverdi '" + HttpUtility.HtmlEncode(newKeyValue) + "' finnes allerede.";
                }
                else
                {
                    ItemEventArgs e1 = new ItemEventArgs(false, "En feil oppstod: " + ex.Message);
                    OnItemEvent(e1);
                }
			}
		}

        private void cldFrom_SelectionChanged(object sender, System.EventArgs e)
        {
            // The date is written in the current culture's short format, which lnkCreateItem_Click
            // parses back with the same culture.
            this.txtFromDate.Text = ((System.Web.UI.WebControls.Calendar)sender).SelectedDate.ToShortDateString();
        }

        private void cldTo_SelectionChanged(object sender, System.EventArgs e)
        {
            this.txtToDate.Text = ((System.Web.UI.WebControls.Calendar)sender).SelectedDate.ToShortDateString();
        }

        private void btnShowHideFromCalendar_Click(object sender, System.EventArgs e)
        {
            // The flag is flipped together with Visible so that SaveControlState stores the new
            // state.
            _cldFromVisible = !_cldFromVisible;
            this.cldFrom.Visible = _cldFromVisible;
        }

        private void btnShowHideToCalendar_Click(object sender, System.EventArgs e)
        {
            _cldToVisible = !_cldToVisible;
            this.cldTo.Visible = _cldToVisible;
        }

		private void lnkEmptyItem_Click(object sender, EventArgs e)
		{
			// Clears every text box, including the key and date boxes. Validation labels and
			// calendar visibility stay as they are.
			if (_controls != null && _controls.Count > 0)
			{
				for (int i = 0; i < _controls.Count; i++)
				{
					if (_controls[i] is TextBox)
					{
						TextBox txt = _controls[i] as TextBox;
						if (txt != null)
						{
						    txt.Text = string.Empty;
						}
					}
				}
			}
		}
	}
}

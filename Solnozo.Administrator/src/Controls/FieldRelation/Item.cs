/*
 * Renders one integration item of the session's current field relation as a table row, either
 * read-only or as text boxes, and saves, deletes or reorders it through ConsumerService. The row
 * layout comes from ItemMode, which survives postbacks in control state, so CreateChildControls
 * builds the matching row on each request. The click handlers change ItemMode and call
 * CreateChildControls again to rebuild the row at once. The columns follow SessionData: optional
 * sequence and move columns, an optional key value column, the caption, one column per dependent
 * field, the two dates, then actions. Saving reads the text boxes back by their IDs, writes them
 * into the inner item, and raises ItemUpdated; deleting raises ItemDeleted.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

using eDocument.Controls;
using eDocument.Controls.FieldRelations;
using eDocument.Core;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using System.Linq;

namespace Solnozo.Administrator.Controls.FieldRelation
{
	/// <summary>
	/// Table row showing or editing one integration item of a field relation.
	/// </summary>

    internal sealed class Item : TableRow, INamingContainer
	{

		/// <summary>
		/// One logger is shared by every row and is named after the class's full type name.
		/// </summary>
		private static global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(Item).FullName);

		/// <summary>
		/// Raised after a save that found changes and after a move up or down, including a move
		/// whose update request failed inside swapItemSequence.
		/// </summary>
		public event System.EventHandler ItemUpdated;
		/// <summary>
		/// Raised after the delete request, even when renumbering the remaining sequences failed.
		/// </summary>
		public event System.EventHandler ItemDeleted;

		/// <summary>
		/// Both raisers check for null first, so raising with no subscribers does nothing.
		/// </summary>
		private void OnItemUpdated(System.EventArgs e) { if (ItemUpdated != null) ItemUpdated(this, e); }
		private void OnItemDeleted(System.EventArgs e) { if (ItemDeleted != null) ItemDeleted(this, e); }

		/// <summary>
		/// Set only by the constructor. When it is null, no cells are built and only a warning is
		/// logged. The save and move handlers change its KeyValue and DependentValue objects in
		/// place.
		/// </summary>
		private IntegrationItem _innerItem = null;

		private Label lblMessage;
		private bool _enableEdit;
		/// <summary>
		/// Setting the mode does not rebuild the row; the handlers call CreateChildControls
		/// themselves after changing it.
		/// </summary>
		public ItemMode ItemMode
		{
 			get{ return _itemMode; }
			set{ _itemMode = value; }
		}
	

		#region ItemEntry Definition

		/// <summary>
		/// When false, the view row gets neither the delete and edit buttons nor the source link
		/// cell. The constructor turns it on.
		/// </summary>
		public bool EnableEdit
		{
			 get{ return _enableEdit;}
			 set{ _enableEdit = value;}
		}

        #endregion

		#region Constructors

        /// <summary>
        /// Every row starts editable and in View mode, the field's default.
        /// </summary>
        public Item(IntegrationItem innerItem)
		{
			this._innerItem = innerItem;
			this.EnableEdit = true;
		}

		#endregion

		/// <summary>
		/// OnInit in order to persist ItemMode state.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e) 
		{
			// Registration makes ASP.NET call SaveControlState and LoadControlState for this row,
			// so the mode survives a postback even when view state is turned off.
			this.Page.RegisterRequiresControlState(this); 
			base.OnInit(e);
		}

		/// <summary>
		/// Persist ItemMode state.
		/// </summary>
		/// <returns></returns>
		protected override object SaveControlState() 
		{
			// The enum is stored boxed and cast back in LoadControlState.
			return _itemMode;
		}

		/// <summary>
		/// Load ItemMode state.
		/// </summary>
		/// <param name="state"></param>
		protected override void LoadControlState(object state) 
		{
			// With no saved state, the row keeps its default View mode.
			if (state != null) 
			{
				_itemMode = (ItemMode)state;
			}
		}


		
		private ItemMode _itemMode = ItemMode.View;
        

		#region FieldRelation Functions

		private static int GetIndexOfDependentValue(DependentValue dependentValue)
		{
			if (SessionData.FieldRelation != null)
			{
				if (SessionData.FieldRelation.DependentFields != null &&
					SessionData.FieldRelation.DependentFields.Count != 0)
				{
					for (int i=0;i<SessionData.FieldRelation.DependentFields.Count; i++) 
					{
						if (SessionData.FieldRelation.DependentFields[i] != null)
						{
							if (string.Compare(SessionData.FieldRelation.DependentFields[i].Field.Name, dependentValue.FieldName, false) == 0)
							{
                                if (SessionData.UseSpecificSortSequence)
                                {
                                    //har 3 felter fra før (sequence, up, down) som ikke er med i dependentfields
                                    return i + 4;
                                }
                                else
                                {
                                    return i + 1;
                                }
							}
						}
					}
				}
			}
			return -1;
		}

        /// <summary>
        /// Returns the item's first non-null dependent value whose FieldName equals the field's
        /// name, compared with ==. It returns null when the item has no dependent values or none of
        /// them match.
        /// </summary>
        private DependentValue GetDependentValueForDependentField(DependentField dependentField)
        {
            //vil finne riktig DependentValue som hører til dependentField
            if (this._innerItem.DependentValue == null) return null;
            return this._innerItem.DependentValue
                .FirstOrDefault(dependentValue =>
                        dependentValue != null
                        && dependentValue.FieldName == dependentField.Field.Name);
        }

        /// <summary>
        /// Looks up the field by position in SessionData.FieldRelation.DependentFields. Save uses
        /// this overload because the edit text boxes carry that position as their ID.
        /// </summary>
        private DependentValue GetDependentValueForDependentField(int index)
        {
            return GetDependentValueForDependentField(SessionData.FieldRelation.DependentFields[index]);
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string. The value is URL-encoded for the query
        /// string and then attribute-encoded for the quoted href, so "a&amp;b" becomes "a%26b".
        /// </summary>
        private static string QueryValue(object value)
        {
            return HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(Convert.ToString(value)));
        }

		#endregion

		#region Child Controls

		/// <summary>
		/// The row is cleared first because the click handlers call this method again after
		/// changing the mode. Without the clear, a second set of cells would be appended. A mode
		/// other than View or Edit throws.
		/// </summary>
		protected override void CreateChildControls() 
		{
			try
			{
				Controls.Clear();

				base.CreateChildControls();

				// item
				if(this._innerItem != null)
				{			
					if(ItemMode == ItemMode.View)
					{
						CreateView();
					}
					else if(ItemMode == ItemMode.Edit)
					{
						CreateEdit();
					}
					else
					{
						throw new Exception("Unsupported ItemMode.");
                    }
                }
				else
				{
					log.Warn("No innerItem found.");
				}

			}
			catch
			{
				throw;
			}

		}

		/// <summary>
		/// Builds the read-only row from _innerItem.KeyValue and SessionData. The column order has
		/// to match CreateEdit so that view and edit rows line up in the same table.
		/// </summary>
		private void CreateView() 
		{
            log.Debug("CreateView() start");

			// Without a KeyValue, the row gets no cells at all and only logs a warning.
			if (this._innerItem.KeyValue != null)
			{
                //Sequence
                if (SessionData.UseSpecificSortSequence)
                {
                    TableCell sequence = new TableCell();
                    // The sequence number is shown as is, right-aligned, next to the two move
                    // buttons.
                    sequence.Text = _innerItem.KeyValue.Sequence.ToString();
                    sequence.HorizontalAlign = HorizontalAlign.Right;
                    Cells.Add(sequence);

                    ImageButton lnkMoveUp = new ImageButton();
                    lnkMoveUp.Click += new System.Web.UI.ImageClickEventHandler(this.lnkMoveUp_Click);
                    lnkMoveUp.ToolTip = "Flytt opp";
                    lnkMoveUp.AlternateText = "Flytt opp";
                    lnkMoveUp.ImageUrl = "~/Images/icons/flyttopp.gif";
                    // Each button needs a fixed ID and its handler wired on every rebuild so that
                    // a postback click reaches lnkMoveUp_Click. INamingContainer keeps the same ID
                    // unique across rows.
                    lnkMoveUp.ID = "lnkMoveUp";
                    lnkMoveUp.Width = Unit.Pixel(18);
                    lnkMoveUp.Height = Unit.Pixel(18);
                    TableCell moveUp = new TableCell();
                    moveUp.Controls.Add(lnkMoveUp);
                    Cells.Add(moveUp);

                    ImageButton lnkMoveDown = new ImageButton();
                    lnkMoveDown.Click += new System.Web.UI.ImageClickEventHandler(this.lnkMoveDown_Click);
                    lnkMoveDown.ToolTip = "Flytt ned";
                    lnkMoveDown.AlternateText = "Flytt ned";
                    lnkMoveDown.ImageUrl = "~/Images/icons/flyttned.gif";
                    lnkMoveDown.ID = "lnkMoveDown";
                    lnkMoveDown.Width = Unit.Pixel(18);
                    lnkMoveDown.Height = Unit.Pixel(18);
                    TableCell moveDown = new TableCell();
                    moveDown.Controls.Add(lnkMoveDown);
                    Cells.Add(moveDown);
                }

				// KeyValue - VALUE
				if(ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer))
				{
					TableCell cellValue = new TableCell();
					// Cell text is rendered as raw HTML, so stored values are HTML-encoded first.
					cellValue.Text = HttpUtility.HtmlEncode(this._innerItem.KeyValue.FieldValue);
					Cells.Add(cellValue);
				}
				
				// KeyValue - CAPTION
				TableCell cellCaption = new TableCell();
				cellCaption.Text = HttpUtility.HtmlEncode(this._innerItem.KeyValue.FieldCaption);
				Cells.Add(cellCaption);
        		

				// Dependent			
				if(SessionData.FieldRelation.DependentFields != null &&
					SessionData.FieldRelation.DependentFields.Count != 0)
				{
					// Add a column for each field.
					foreach(DependentField df in SessionData.FieldRelation.DependentFields)
					{
						TableCell cell = new TableCell();
						Cells.Add(cell);

						// A dependent field that is itself a field relation gets a link to
						// ShowFieldRelation.aspx instead of a value. The link carries the child
						// relation's caption and name, this row's key value ID and caption, and
						// the current relation's name, each passed through QueryValue.
						eDocument.Controls.FieldRelations.FieldRelation fr = df.Field as eDocument.Controls.FieldRelations.FieldRelation;

						if (fr != null)
						{
							cell.Text = string.Format(
								"<a href='ShowFieldRelation.aspx?FieldRelationID=&FieldRelationCaption={1}&FieldRelationName={2}&ParentKeyValueID={3}&ParentKeyValueCaption={4}&ParentFieldRelationName={5}'>{6}</a>",
								QueryValue(fr.OuterGuid),
								QueryValue(fr.Caption),
								QueryValue(fr.Name),
								QueryValue(this._innerItem.KeyValue.KeyValueID),
								QueryValue(this._innerItem.KeyValue.FieldCaption),
                                QueryValue(SessionData.FieldRelation.Name),
                                "Rediger"
							);
						}
						else
						{
                                // For a plain field, the cell shows the item's matching dependent
                                // value, or stays empty when the item has none.
                                DependentValue dv = GetDependentValueForDependentField(df);
                                if (dv != null) cell.Text = HttpUtility.HtmlEncode(dv.FieldValue);
						}
					}
					// The count covers every cell built so far, including the key and sequence
					// cells, not only the dependent ones.
					log.Debug("Created " + this.Cells.Count + " cells");
				}
				else 
				{
					log.Debug("No dependentValue for item.");
				}


				// StartDate
				TableCell cellFromDate = new TableCell();
				if(this._innerItem.KeyValue.StartDate != null && 
					this._innerItem.KeyValue.StartDate.Length != 0)
				{
					try
					{
						// The stored string is parsed with the current culture and shown in its
						// short date pattern ("d"). A value that cannot be parsed is logged and
						// rethrown, which stops the row from rendering.
						cellFromDate.Text = Convert.ToDateTime(this._innerItem.KeyValue.StartDate).ToString("d");
					}
					catch(Exception ex)
					{
						log.Error("Failed to convert StartDate to DateTime. StartDate = [" + this._innerItem.KeyValue.StartDate + "]: " + ex.Message, ex);
						throw;
					}
				}
				Cells.Add(cellFromDate);

				// ToDate	
				TableCell cellToDate = new TableCell();
				if(this._innerItem.KeyValue.EndDate != null && 
					this._innerItem.KeyValue.EndDate.Length != 0)
				{
					// The end date is parsed the same way, but a failure here propagates without
					// the extra log entry.
					cellToDate.Text = Convert.ToDateTime(this._innerItem.KeyValue.EndDate).ToString("d");
				}
				Cells.Add(cellToDate);
				

				if (EnableEdit)
				{	
					// Items whose source is DokPortal get delete and edit buttons. Items from
					// other sources get a link built from SourceComment instead.
					if (_innerItem.Source == IntegrationItemSource.DokPortal)
					{
					// Delete- and edit-links
						ImageButton lnkDelete = new ImageButton();
						lnkDelete.Click +=new ImageClickEventHandler(lnkDelete_Click);
						// The client script returns the result of confirm. Choosing cancel stops
						// the postback, so lnkDelete_Click does not run.
						lnkDelete.OnClientClick = "javascript:return confirm('Er du sikker på at du vil slette?');";
						lnkDelete.ToolTip = "Slett";
						lnkDelete.AlternateText = "Slett";
						lnkDelete.ImageUrl = "~/Images/icons/slett.gif";
						lnkDelete.ID = "lnkDelete";
						lnkDelete.Width = Unit.Pixel(18);
						lnkDelete.Height = Unit.Pixel(18);
						
						TableCell cellEdit = new TableCell();
						cellEdit.Controls.Add(lnkDelete);
						Cells.Add(cellEdit);

						ImageButton lnkEdit = new ImageButton();
						lnkEdit.Click +=new ImageClickEventHandler(lnkEdit_Click);
						lnkEdit.ToolTip = "Endre";
						lnkEdit.AlternateText = "Endre";
						lnkEdit.ImageUrl = "~/Images/icons/endre.gif";
						lnkEdit.ID = "lnkEdit";
						lnkEdit.Width = Unit.Pixel(18);
						lnkEdit.Height = Unit.Pixel(18);

						// Both buttons share one cell, separated by two non-breaking spaces.
						cellEdit.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
						cellEdit.Controls.Add(lnkEdit);
						
					}
					else
					{
						TableCell cellComment = new TableCell();
						System.Web.UI.HtmlControls.HtmlAnchor _link = new System.Web.UI.HtmlControls.HtmlAnchor();
						_link.Target = "_blank";
						// SourceComment is used unchanged as the link target, tooltip and text,
						// and opens in a new window.
						_link.HRef =_innerItem.SourceComment;
						_link.Title = _innerItem.SourceComment;
						_link.InnerText = _innerItem.SourceComment;
						cellComment.Controls.Add(_link);
						Cells.Add(cellComment);
					}


				}
			}
			else 
			{
				log.Warn("No KeyValue found in innerItem.");
			}

            log.Debug("CreateView() end");
		}

		/// <summary>
		/// Builds the edit row in the same column order as CreateView. Each input box gets an ID
		/// that lnkSave_Click uses to decide which field the box holds.
		/// </summary>
		private void CreateEdit() 
		{
			if (this._innerItem.KeyValue != null)
			{

                //Sequence - Ikke lov å endre sequence i edit-mode, så lager tomme celler...
                if (SessionData.UseSpecificSortSequence)
                {
                    // Empty cells keep the sequence and move columns aligned with the view rows.
                    TableCell sequence = new TableCell();
                    
                    Cells.Add(sequence);

                    TableCell moveUp = new TableCell();
                    Cells.Add(moveUp);

                    TableCell moveDown = new TableCell();
                    Cells.Add(moveDown);
                }
			
				// KeyValue - VALUE
				if(ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer))
				{
					TableCell cellValue = new TableCell();

					TextBox tbxValue = new TextBox();
					// lnkSave_Click reads this ID back as the key value.
					tbxValue.ID = "___keyvalue_VALUE";
					tbxValue.Text = this._innerItem.KeyValue.FieldValue;
					tbxValue.Width = Unit.Percentage(100);
					cellValue.Controls.Add(tbxValue);

					Cells.Add(cellValue);
				}
				
				// KeyValue - CAPTION
				TableCell cellCaption = new TableCell();

				TextBox tbxCaption = new TextBox();
				tbxCaption.ID = "___keyvalue_CAPTION";
				tbxCaption.Text = this._innerItem.KeyValue.FieldCaption;
				tbxCaption.Width = Unit.Percentage(100);
				cellCaption.Controls.Add(tbxCaption);

				Cells.Add(cellCaption);
        		

				// Dependent			
				if(SessionData.FieldRelation.DependentFields != null &&
					SessionData.FieldRelation.DependentFields.Count != 0)
				{
					// Add a column for each field.
					for(int i=0;i<SessionData.FieldRelation.DependentFields.Count; i++) 
					{
						DependentField df = SessionData.FieldRelation.DependentFields[i];

						TableCell cell = new TableCell();
						Cells.Add(cell);

						eDocument.Controls.FieldRelations.FieldRelation fieldRelation = df.Field as eDocument.Controls.FieldRelations.FieldRelation;

						if (fieldRelation != null)
						{
							// In edit mode, the child relation link carries only the caption, name
							// and key value ID, and none of the parent caption or relation name
							// that the view link adds.
							cell.Text = string.Format(
								"<a href='ShowFieldRelation.aspx?FieldRelationID=&FieldRelationCaption={1}&FieldRelationName={2}&ParentKeyValueID={3}'>{4}</a>",
								QueryValue(fieldRelation.OuterGuid),
								QueryValue(fieldRelation.Caption),
								QueryValue(fieldRelation.Name),
								QueryValue(this._innerItem.KeyValue.KeyValueID),
								"Rediger"
								);
						}

						else
						{
                            // DependentValue for this column 
                            DependentValue dfValue = GetDependentValueForDependentField(df);

                            // When the item has no value for this field, the cell stays empty and
                            // save has nothing to read for that column.
                            if (dfValue != null)
							{
								TextBox tbx = new TextBox();
								// The ID is the field's position in DependentFields. For example,
								// the third field gets "2", and save turns it back into an index
								// with Convert.ToInt32. Every other box uses a "___" ID, so only
								// dependent value boxes have numeric IDs.
								tbx.ID = i.ToString();
								tbx.Text = dfValue.FieldValue;
								tbx.Width = Unit.Percentage(100);

								cell.Controls.Add(tbx);
							}
						}
					}
				}
				else 
				{
					log.Debug("No dependentValue for item.");
				}


				// StartDate
				TableCell cellFromDate = new TableCell();
				TextBox tbxFromDate = new TextBox();
				tbxFromDate.ID = "___from";
				// Ten characters fit a short date such as dd.MM.yyyy.
				tbxFromDate.MaxLength = 10;
				if(this._innerItem.KeyValue.StartDate != null && 
					this._innerItem.KeyValue.StartDate.Length != 0)
				{
					// The box is prefilled in the current culture's short date pattern, and save
					// parses it back with the same culture.
					tbxFromDate.Text = Convert.ToDateTime(this._innerItem.KeyValue.StartDate).ToString("d");
				}
				tbxFromDate.Width = Unit.Percentage(100);

				cellFromDate.Controls.Add(tbxFromDate);
				Cells.Add(cellFromDate);

				// ToDate 
				TableCell cellToDate = new TableCell();
				TextBox tbxToDate = new TextBox();
				tbxToDate.ID = "___to";
				tbxToDate.MaxLength = 10;
				if(this._innerItem.KeyValue.EndDate != null && 
					this._innerItem.KeyValue.EndDate.Length != 0)
				{
					tbxToDate.Text = Convert.ToDateTime(this._innerItem.KeyValue.EndDate).ToString("d");
				}
				tbxToDate.Width = Unit.Percentage(100);

				cellToDate.Controls.Add(tbxToDate);
				Cells.Add(cellToDate);


				// Save-link
				ImageButton lnkSave = new ImageButton();
				lnkSave.Click +=new ImageClickEventHandler(this.lnkSave_Click);
				lnkSave.AlternateText = "Lagre";
				lnkSave.ToolTip = "Lagre";
				lnkSave.ImageUrl = "~/Images/icons/lagre.gif";
				// Page validators do not block saving or cancelling; lnkSave_Click does its own
				// empty-value and date checks.
				lnkSave.CausesValidation = false;
				lnkSave.ID = "lnkSave";
				
				TableCell cellEdit = new TableCell();
				cellEdit.Controls.Add(lnkSave);
				Cells.Add(cellEdit);

				// Cancel-link
				ImageButton lnkCancel = new ImageButton();
				lnkCancel.Click +=new ImageClickEventHandler(this.lnkCancel_Click);
				lnkCancel.ToolTip = "Avbryt";
				lnkCancel.AlternateText = "Avbryt";
				lnkCancel.ImageUrl = "~/Images/icons/avbryt.gif";
				lnkCancel.CausesValidation = false;
				lnkCancel.ID = "lnkCancel";
				
				cellEdit.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
				cellEdit.Controls.Add(lnkCancel);
                
				// Message area.
				TableCell cellMessage = new TableCell();

				// Kept in a field so the Set...Message methods can reach it; it exists only after
				// CreateEdit; lnkSave_Click adds it to the View row for the "no changes" warning.
				lblMessage = new Label();
				lblMessage.Text = String.Empty;
				
				cellMessage.Controls.Add(lblMessage);
				// This cell holds the label that the message setters write into.
				cellMessage.BackColor = System.Drawing.Color.Transparent;
				Cells.Add(cellMessage);


			}
			else 
			{
				log.Warn("No KeyValue found in innerItem.");
			}

		}


		/// <summary>
		/// This and the next two setters differ only in colour: green, red and orange-red. They do
		/// nothing while lblMessage is null, which is the case for a row that has been built only
		/// in View mode.
		/// </summary>
		private void SetOkMessage(string message) 
		{
			if (lblMessage != null) 
			{
				lblMessage.ForeColor = System.Drawing.Color.Green;
				lblMessage.Text = message;
			}
		}

		private void SetErrorMessage(string message) 
		{
			if (lblMessage != null) 
			{
				lblMessage.ForeColor = System.Drawing.Color.Red;
				lblMessage.Text = message;
			}
		}

		private void SetWarnMessage(string message) 
		{
			if (lblMessage != null) 
			{
				lblMessage.ForeColor = System.Drawing.Color.OrangeRed;
				lblMessage.Text = message;
			}
		}

		private void ClearMessage() 
		{
			if (lblMessage != null) 
			{
				lblMessage.Text = String.Empty;
			}
		}


        #endregion

		#region Event Handlers

        /// <summary>
        /// Deletes the item, then, when a specific sort sequence is used, closes the gap in the
        /// numbering. It loads the items of the same relation and parent, lowers every sequence
        /// above the deleted one by one, and sends them all in one update. For example, deleting
        /// sequence 3 out of 1 to 5 turns 4 into 3 and 5 into 4.
        /// </summary>
        private void lnkDelete_Click(object sender, ImageClickEventArgs e)
		{
            log.Debug("lnkDelete_Click() start");

			// Go back to View-mode.
			log.Debug("Setting ItemMode = ItemMode.View");
			// The mode is saved in control state, but the row itself is not rebuilt here.
			this.ItemMode = ItemMode.View;
			
			// Create the delete request.
			DeleteIntegrationItemRequest request = new DeleteIntegrationItemRequest();

			// Add the item to be deleted.
			request.IntegrationItem = new IntegrationItem[1];
			request.IntegrationItem[0] = _innerItem;
            
			// Execute the request.
			ConsumerService consumerService = new ConsumerService();
			// A failing delete request is not caught here; it propagates out of the handler before
			// ItemDeleted is raised.
			consumerService.DeleteIntegrationItem(request);

			if (SessionData.UseSpecificSortSequence)
			{
                //Sjekk om alle items har riktig sequence. Om slett item i items med sequence 7, har vi fått feil sekvens på én eller flere items.
                //De øvrige items må settes til riktig sekvens.
                int sequenceFromDeleteItem = _innerItem.KeyValue.Sequence;

                UpdateIntegrationItemRequest updateRequest = new UpdateIntegrationItemRequest();

                //Vi henter items som må oppdateres
                //Viktig å legge opp refecen til evenutelle parent i tilfelle det er subset av annen field relation.
                IntegrationItem[] items = consumerService.GetIntegrationItemsBySubscriptionIDAndFieldRelationName(SessionData.SubscriptionID, SessionData.FieldRelation.Name, _innerItem.KeyValue.ParentKeyValueID);
                

                for (int i = 0; i < items.Length; i++)
                {
                    //Hvis item settes med feil sekvens må det oppdateres
                    if (items[i].KeyValue.Sequence > sequenceFromDeleteItem)
                    {
                        items[i].KeyValue.Sequence = items[i].KeyValue.Sequence-1;
                    }
                }

                // When no items are returned, no update request is sent.
                if (items.Length > 0)
                {
                    try
                    {
                        updateRequest.IntegrationItem = items;
                        consumerService.UpdateIntegrationItem(updateRequest);
                    }
                    catch (Exception ex)
                    {
                        log.Error("[ERR1=D100] [ERR2=22023] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "], FieldRelationID =  " + System.Web.HttpContext.Current.Request.QueryString["FieldRelationID"] + ex.Message, ex);

                        // The message is visible only if this row already has a label from an
                        // earlier Edit build; otherwise the error is only logged.
                        SetErrorMessage("En feil oppstod: " + ex.Message);
                    }
                }
			}
			

			OnItemDeleted(new System.EventArgs());

            log.Debug("lnkDelete_Click() end");
        }
        
        /// <summary>
        /// Switches to Edit and rebuilds right away, so the response already shows the text boxes.
        /// </summary>
        private void lnkEdit_Click(object sender, ImageClickEventArgs e)
        {
            log.Debug("lnkEdit_Click() start");

			// Go to Edit-mode.
			log.Debug("Setting ItemMode = ItemMode.Edit");
			this.ItemMode = ItemMode.Edit;

			CreateChildControls();

            log.Debug("lnkEdit_Click() end");
        }

        private void lnkMoveUp_Click(object sender, ImageClickEventArgs e)
        {
            log.Debug("lnkMoveUp_Click() start");

            // No need to continue if it's already first item.
            IntegrationItem[] items = (IntegrationItem[])SessionData.IntegrationItems.ToArray(typeof(IntegrationItem));
            // SessionData.IntegrationItems serves as the displayed order. The first element cannot
            // move up.
            IntegrationItem itemToMove = _innerItem;
            if (itemToMove != items[0])
            {
                // The item's Sequence is used as its index in that array, so the neighbour above
                // is taken at Sequence - 1. For example, an item with Sequence 2 swaps with the
                // element at index 1.
                IntegrationItem itemAbove = items[_innerItem.KeyValue.Sequence-1];
                swapItemSequence(itemToMove,itemAbove);

				OnItemUpdated(new System.EventArgs());
            }


            log.Debug("lnkMoveUp_Click() end");
        }

        private void lnkMoveDown_Click(object sender, ImageClickEventArgs e)
        {
            log.Debug("lnkMoveDown_Click() start");

            // No need to continue if it's already last item.
            IntegrationItem[] items = (IntegrationItem[])SessionData.IntegrationItems.ToArray(typeof(IntegrationItem));
            IntegrationItem itemToMove = _innerItem;
            // The last element cannot move down; otherwise the neighbour is taken at index
            // Sequence + 1.
            if (itemToMove != items[items.Length-1])
            {
                IntegrationItem itemBelow = items[_innerItem.KeyValue.Sequence+1];
                // Argument order does not matter here, because the swap is symmetric.
                swapItemSequence(itemBelow,itemToMove);

				OnItemUpdated(new System.EventArgs());
            }


            log.Debug("lnkMoveDown_Click() end");
        }

        /// <summary>
        /// Bytter sekvens på to elementer og lagrer endringen.
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        private void swapItemSequence(IntegrationItem item1, IntegrationItem item2)
        {
            log.Debug("swapItemSequence() start");

            // The two sequence numbers are exchanged on the in-memory items before the update
            // request is built.
            int itemSeq1 = item1.KeyValue.Sequence;
            int itemSeq2 = item2.KeyValue.Sequence;

            item1.KeyValue.Sequence = itemSeq2;
            item2.KeyValue.Sequence = itemSeq1;

            // Both items go to the service in a single update. An exception is logged and shown in
            // the label rather than thrown, so the move handlers go on and raise ItemUpdated.
            try
            {
                // Create the request
                UpdateIntegrationItemRequest request = new UpdateIntegrationItemRequest();
                request.IntegrationItem = new IntegrationItem[2];
                request.IntegrationItem[0] = item1;
                request.IntegrationItem[1] = item2;

                // Execute request
                ConsumerService consumerService = new ConsumerService();
                consumerService.UpdateIntegrationItem(request);
            }
            catch (Exception ex)
            {
                log.Error("[ERR1=D100] [ERR2=22023] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "], FieldRelationID =  " + System.Web.HttpContext.Current.Request.QueryString["FieldRelationID"] + ex.Message, ex);
                SetErrorMessage("En feil oppstod: " + ex.Message);
            }
            log.Debug("swapItemSequence() end");
        }


        /// <summary>
        /// Reads every text box in the row and writes its value into _innerItem. A change sets
        /// itemChanged, and a validation error sets saveFailed. When nothing failed, changes are
        /// persisted, and the row returns to View and is rebuilt. When something failed, the key
        /// value and caption are restored and the row stays in Edit with the error shown.
        /// </summary>
        private void lnkSave_Click(object sender, ImageClickEventArgs e)
		{
            // Used only in the duplicate-key message. It stays "[]" when no non-empty value box
            // was read, for example for a consumer with a single key field.
            string updatedKeyValue = "[]";

            // The originals are captured before the loop because the loop writes straight into the
            // item, and both failure paths restore these two fields.
            string origKeyValueFieldValue = this._innerItem.KeyValue.FieldValue;
            string origKeyValueFieldCaption = this._innerItem.KeyValue.FieldCaption;

            try
			{
                log.Debug("lnkSave_Click() start");

                bool itemChanged = false;
                bool saveFailed = false;


                // Parameter for execution
                UpdateIntegrationItemRequest request = new UpdateIntegrationItemRequest();
				request.IntegrationItem = new IntegrationItem[1];

                // This is the same object as _innerItem, so every assignment below changes the
                // row's item directly.
                IntegrationItem editedIntegrationItem = this._innerItem;
                request.IntegrationItem[0] = editedIntegrationItem;

                // Collect changed dependentValues in this list.
                ArrayList dependentValueList = new ArrayList();


				// Read all controls.
				for(int i=0;i<this.Cells.Count;i++) 
				{
					// Every cell and every child control is visited. The box's ID alone decides
					// which field it updates.
					for(int j=0;j<Cells[i].Controls.Count;j++)
					{
						TextBox tb = Cells[i].Controls[j] as TextBox;

						if (tb != null) 
						{
							// Need to use the correct fieldvalue in msg if duplicate
                            if (tb.ID == "___keyvalue_VALUE")
                            {
									// An empty value sets saveFailed but does not stop the loop.
									// Later boxes are still read, and a later error message
									// replaces this one.
									if(tb.Text != null && tb.Text.Length != 0)
									{
                                        if (editedIntegrationItem.KeyValue.FieldValue != tb.Text)
										{
											log.Debug("KeyValue VALUE changed");
											itemChanged = true;
										}
                                        updatedKeyValue = tb.Text;
                                        editedIntegrationItem.KeyValue.FieldValue = tb.Text;                                       
									}
									// Error if we don't have a value.
									else
									{
										SetErrorMessage("Du må angi verdi for " + SessionData.FieldRelation.KeyField.Caption);
										saveFailed = true;
									}
							}
                            else if (tb.ID == "___keyvalue_CAPTION")
							{
									if(tb.Text != null && tb.Text.Length != 0)
									{
                                        if (editedIntegrationItem.KeyValue.FieldCaption != tb.Text)
										{
											log.Debug("KeyValue CAPTION changed");
											itemChanged = true;
										}
                                        editedIntegrationItem.KeyValue.FieldCaption = tb.Text;

                                        //hvis bare ett felt bør valuefield settes til samme som caption
                                        if (!ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer))
                                            editedIntegrationItem.KeyValue.FieldValue = tb.Text;
                                    }
									// Error if we don't have a value.
									else
									{
										SetErrorMessage("Du må angi ledetekst for " + SessionData.FieldRelation.KeyField.Caption);
										saveFailed = true;
									}
							}
							else if (tb.ID == "___from") 
							{
								// An empty box sets StartDate to null without setting itemChanged.
								// If clearing the date is the only edit, nothing is persisted.
								if (tb.Text.Length != 0) 
								{
									try 
									{
                                        // The typed date is compared with the stored one as dates, since
                                        // the stored string may be in another format.
                                        if (Convert.ToDateTime(tb.Text) != Convert.ToDateTime(editedIntegrationItem.KeyValue.StartDate))
										{
											log.Debug("FromDate changed");
											itemChanged = true;
										}
                                        // The date is stored in DateTime.ToString's general
                                        // format, date and time, for the current culture, not in
                                        // the short form the box shows.
                                        editedIntegrationItem.KeyValue.StartDate = Convert.ToDateTime(tb.Text).ToString();

									}
									catch (FormatException)
									{
                                        SetErrorMessage("Dato angitt som fra-dato er ikke gyldig: " + HttpUtility.HtmlEncode(tb.Text));
                                        saveFailed = true;
									}
								}
								else 
								{
                                    editedIntegrationItem.KeyValue.StartDate = null;
								}
								
							}
							else if (tb.ID == "___to") 
							{
								if (tb.Text.Length != 0) 
								{
									try 
									{
                                        if (Convert.ToDateTime(tb.Text) != Convert.ToDateTime(editedIntegrationItem.KeyValue.EndDate))
										{
											log.Debug("ToDate changed");
											itemChanged = true;
										}
                                        editedIntegrationItem.KeyValue.EndDate = Convert.ToDateTime(tb.Text).ToString();
									}
									catch (FormatException)
									{
										SetErrorMessage("Dato angitt som til-dato er ikke gyldig: " + HttpUtility.HtmlEncode(tb.Text));
                                        saveFailed = true;
									}
								}
								else 
								{
                                    editedIntegrationItem.KeyValue.EndDate = null;
								}
							}
							else 
							{
								// Any other box is a dependent value box, whose ID is the field
								// index set in CreateEdit.
								int index = System.Convert.ToInt32(tb.ID);
                                DependentValue dependentValue = GetDependentValueForDependentField(index);

									// The box exists only when the dependent value did, so the
									// lookup finds it again as long as DependentFields has not
									// changed between the two requests.
									if (dependentValue.FieldValue != tb.Text)
									{
										log.Debug("DependentValue changed");
										itemChanged = true;

                                        //Oppdater keyvalue til siste KeyValueField som har noe data.
                                        if (SessionData.FieldRelation.KeyValueField != null)
                                        {
                                            if (dependentValue.FieldName == SessionData.FieldRelation.KeyValueField.Name)
                                            {
                                                editedIntegrationItem.KeyValue.FieldValue = tb.Text;
                                            }
                                        }
									}
									// The typed text is written back even when it did not change.
									dependentValue.FieldValue = tb.Text;
								
								
							}
						}
					}
				}

                //If errors exists, don‘t persist data.
                if (!saveFailed)
                {
                    if (itemChanged)
                    {
                        log.Debug("Found changes. Persisting data.");
                        if (dependentValueList.Count != 0)
                        {
                            // Persist updated integration items.
                            request.IntegrationItem[0].DependentValue = (DependentValue[])dependentValueList.ToArray(typeof(DependentValue));

                            // Need to set ID in DependentValues.
                            for (int i = 0; i < request.IntegrationItem[0].DependentValue.Length; i++)
                            {
                                request.IntegrationItem[0].DependentValue[i].KeyValueID = request.IntegrationItem[0].KeyValue.KeyValueID;
                            }
                        }

                        // Add parameter for execution.
                        ConsumerService consumerService = new ConsumerService();
                        // The request holds the same edited item, so the service receives every
                        // value written above. A failure here skips the mode change and lands in
                        // the catch below.
                        consumerService.UpdateIntegrationItem(request);

                        SetOkMessage("Verdi lagret.");
                        OnItemUpdated(new System.EventArgs());
                    }
                    else
                    {
                        log.Debug("Found NO changes. NOT persisting data.");
                    }


                    // Go back to View-mode.
                    log.Debug("Setting ItemMode = ItemMode.View");
                    this.ItemMode = ItemMode.View;

                    // Rebuilt in View mode; the label is only made in Edit mode, so the warning
                    // gets a cell of its own in the view row.
                    CreateChildControls();


                    // The "no changes" warning is shown in View mode. It is also shown when the
                    // only edit was clearing a date.
                    if (!itemChanged)
                    {
                        Cells.Add(new TableCell());
                        Cells[Cells.Count - 1].Controls.Add(lblMessage);
                        SetWarnMessage("Ingen endringer ble gjort. Verdi ikke lagret.");
                    }
				}
				else // Tilbakestill KeyValue hvis ikke lagret.
				{
                    // The mode stays Edit and the row is not rebuilt, so the boxes keep the typed
                    // input and the error label stays on screen.
                    _innerItem.KeyValue.FieldValue = origKeyValueFieldValue;
                    _innerItem.KeyValue.FieldCaption = origKeyValueFieldCaption;
                }

				log.Debug("lnkSave_Click() end");
			}
			catch(Exception ex)
			{
                // The username and the FieldRelationID query value are logged with the exception.
                log.Error("[ERR1=D100] [ERR2=22023] [ERR3=33000] [Username = " + SessionData.Consumer.Username + "], FieldRelationID =  " + System.Web.HttpContext.Current.Request.QueryString["FieldRelationID"] + ex.Message, ex);
				
				// Beskjed om allerede eksisterende nøkkelfelt
				if (ex.Message != null && !(ex.Message.IndexOf("IX_KeyValue_FieldRelationName_SubscriptionID_FieldValue") == -1))
				{
					SetErrorMessage("Felt med nøkkelverdi '" + HttpUtility.HtmlEncode(updatedKeyValue) + "' finnes allerede.");

                    // Tilbakestill keyvalue
                    _innerItem.KeyValue.FieldValue = origKeyValueFieldValue;
                    _innerItem.KeyValue.FieldCaption = origKeyValueFieldCaption;
				}
				else
				{
					SetErrorMessage("En feil oppstod: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Nothing read from the boxes was written to _innerItem, so the rebuilt row shows the
		/// values as they were before editing.
		/// </summary>
		private void lnkCancel_Click(object sender, ImageClickEventArgs e)
		{
            log.Debug("lnkCancel_Click() start");

			// Go back to View-mode.
			log.Debug("Setting ItemMode = ItemMode.View");
			this.ItemMode = ItemMode.View;

            CreateChildControls();
            
			log.Debug("lnkCancel_Click() end");
        }

        #endregion

    }
}

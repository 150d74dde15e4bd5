/*
 * Builds a form for defining an XML import source for the field relation held in session state,
 * then either imports items from that XML or saves the source definition. CreateChildControls lays
 * out one text box per setting and keeps them in _controls. Both link handlers call BuildDataSet,
 * which reads those boxes by ID into a new dataset, or returns null after showing an error if the
 * XML cannot be loaded. lnkCreateItems_Click passes the dataset to CreateIntegrationItems, while
 * lnkCreateAdapter_Click saves it through the consumer service. Results reach the host page
 * through ItemEvent and ItemCreated.
 */
namespace Solnozo.Administrator.Controls.FieldRelation.XmlAdapter
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Xml;
	using System.Xml.XPath;
	using global::Common.Logging;
	using eDocument.Consumer;
	using eDocument.Consumer.Service;
	using Solnozo.Administrator.Common;
	using eDocument.Controls;
	using eDocument.Controls.FieldRelations;
	using eDocument.Core;
	
	/// <summary>
	/// INamingContainer gives child controls IDs scoped to this control, so fixed IDs such as
	/// "xpathitem" do not clash with other controls on the page.
	/// </summary>
	internal sealed class CreateAdapter : System.Web.UI.WebControls.WebControl, INamingContainer
	{
		#region Fields

		/// <summary>
		/// Each instance gets a logger named after the class's full name.
		/// </summary>
		ILog log = LogManager.GetLogger(typeof(CreateAdapter).FullName);
		/// <summary>
		/// Holds the text boxes in creation order. BuildDataSet tells them apart only by ID, so
		/// every box needs a distinct ID.
		/// </summary>
		ArrayList _controls;

		/// <summary>
		/// These error labels are written by BuildDataSet, CreateIntegrationItems and the save
		/// handler. They are created in CreateChildControls even when the form itself is not built.
		/// </summary>
		Label lblXmlUrlError;
		Label lblXPathItemError;
		Label lblXPathKeyFieldError;
		Label lblAdapterNameError;

		#endregion

		#region Constructors

		public CreateAdapter()
		{
			this._controls = new ArrayList();
		}

		#endregion

		#region Events

		#region ItemCreated

		/// <summary>
		/// Raised only after an adapter definition has been saved, not after an import.
		/// </summary>
		public event EventHandler ItemCreated;
		private void OnItemCreated(EventArgs e)
		{
			if (ItemCreated != null)
			{
				ItemCreated(this, e);
			}
		}

		#endregion

		#region ItemEvent

		/// <summary>
		/// Carries the outcome of an import or a save as a success flag plus a message text.
		/// </summary>
		public event ItemEventHandler ItemEvent;
		private void OnItemEvent(ItemEventArgs e)
		{
			if (ItemEvent != null)
			{
				ItemEvent(this, e);
			}
		}

		#endregion

		#endregion

		#region Methods

		#region CreateChildControls

		/// <summary>
		/// Runs on every request, including postbacks, and must rebuild the same controls with the
		/// same IDs so ASP.NET can restore typed values and route link clicks to their handlers.
		/// Nothing beyond the error labels is created unless the session holds a field relation
		/// with a key field. Any exception is logged and swallowed, which can leave a partly built
		/// table.
		/// </summary>
		protected override void CreateChildControls()
		{
			try
			{
				lblXmlUrlError = new Label();
				lblXPathItemError = new Label();
				lblXPathKeyFieldError = new Label();
				lblAdapterNameError = new Label();

                lblXmlUrlError.ForeColor = Color.Red;
                lblXPathItemError.ForeColor = Color.Red;
                lblXPathKeyFieldError.ForeColor = Color.Red;
                lblAdapterNameError.ForeColor = Color.Red;

				lblXmlUrlError.Text = System.String.Empty;
				lblXPathItemError.Text = System.String.Empty;
				lblXPathKeyFieldError.Text = System.String.Empty;
				lblAdapterNameError.Text = System.String.Empty;

				if (SessionData.FieldRelation != null)
				{
					if (SessionData.FieldRelation.KeyField != null)
					{
						Table table = new Table();
						this.Controls.Add(table);

						// Each setting row has three cells: a caption label, a 400-pixel text box,
						// and the validator plus any server-side error label.
						Label lblAdapterName = new Label();
						lblAdapterName.Text = "Navn";

						TextBox txtAdapterName = new TextBox();
						txtAdapterName.ID = "adaptername";
						txtAdapterName.Width = Unit.Pixel(400);

						// A required validator shows "*" beside the box. The error label shares
						// the same cell, so server messages appear in the same place.
						RequiredFieldValidator rfvAdapterName = new RequiredFieldValidator();
						rfvAdapterName.Display = ValidatorDisplay.Dynamic;
						rfvAdapterName.ControlToValidate = txtAdapterName.ID;
						rfvAdapterName.ErrorMessage = "*";

						TableRow trAdapterName = new TableRow();
						table.Rows.Add(trAdapterName);

						trAdapterName.Cells.Add(new TableCell());
						trAdapterName.Cells.Add(new TableCell());
						trAdapterName.Cells.Add(new TableCell());
						trAdapterName.Cells[0].Controls.Add(lblAdapterName);
						trAdapterName.Cells[1].Controls.Add(txtAdapterName);
						trAdapterName.Cells[2].Controls.Add(rfvAdapterName);
						trAdapterName.Cells[2].Controls.Add(lblAdapterNameError);

						// Added to _controls so BuildDataSet can read the name back through the
						// "adaptername" ID.
						this._controls.Add(txtAdapterName);

						Label lblXmlUrl = new Label();
						lblXmlUrl.Text = "URL til XML fil";

						TextBox txtXmlUrl = new TextBox();
						txtXmlUrl.ID = "xmlsource";
						txtXmlUrl.Width = Unit.Pixel(400);

						RequiredFieldValidator rfvXmlUrl = new RequiredFieldValidator();
						rfvXmlUrl.Display = ValidatorDisplay.Dynamic;
						rfvXmlUrl.ControlToValidate = txtXmlUrl.ID;
						rfvXmlUrl.ErrorMessage = "*";

						TableRow trXmlUrl = new TableRow();
						table.Rows.Add(trXmlUrl);

						trXmlUrl.Cells.Add(new TableCell());
						trXmlUrl.Cells.Add(new TableCell());
						trXmlUrl.Cells.Add(new TableCell());
						trXmlUrl.Cells[0].Controls.Add(lblXmlUrl);
						trXmlUrl.Cells[1].Controls.Add(txtXmlUrl);
						trXmlUrl.Cells[2].Controls.Add(rfvXmlUrl);
						trXmlUrl.Cells[2].Controls.Add(lblXmlUrlError);

						this._controls.Add(txtXmlUrl);

						Label lblXPathItem = new Label();
						// The field relation caption is HTML-encoded before it becomes label text.
						lblXPathItem.Text = "XPath " + HttpUtility.HtmlEncode(SessionData.FieldRelation.Caption);

						TextBox txtXPathItem = new TextBox();
						txtXPathItem.ID = "xpathitem";
						txtXPathItem.Width = Unit.Pixel(400);
						this._controls.Add(txtXPathItem);

						RequiredFieldValidator rfvXPathItem = new RequiredFieldValidator();
						rfvXPathItem.Display = ValidatorDisplay.Dynamic;
						rfvXPathItem.ControlToValidate = txtXPathItem.ID;
						rfvXPathItem.ErrorMessage = "*";

						TableRow trXPathItem = new TableRow();
						table.Rows.Add(trXPathItem);

						trXPathItem.Cells.Add(new TableCell());
						trXPathItem.Cells.Add(new TableCell());
						trXPathItem.Cells.Add(new TableCell());
						trXPathItem.Cells[0].Controls.Add(lblXPathItem);
						trXPathItem.Cells[1].Controls.Add(txtXPathItem);
						trXPathItem.Cells[2].Controls.Add(rfvXPathItem);
						trXPathItem.Cells[2].Controls.Add(lblXPathItemError);

						// The foreign-key XPath row appears only for a child relation. It has no
						// validator, and BuildDataSet stores its text only when it is not empty.
						if (SessionData.FieldRelation.ParentFieldRelation != null)
						{
							Label lblXPathParent = new Label();
							lblXPathParent.Text = "XPath fremmednøkkel";

							TextBox txtXPathParent = new TextBox();
							txtXPathParent.ID = "xpathparent";
							txtXPathParent.Width = Unit.Pixel(400);

							trXPathItem = new TableRow();
							table.Rows.Add(trXPathItem);

							trXPathItem.Cells.Add(new TableCell());
							trXPathItem.Cells.Add(new TableCell());
							trXPathItem.Cells[0].Controls.Add(lblXPathParent);
							trXPathItem.Cells[1].Controls.Add(txtXPathParent);

							this._controls.Add(txtXPathParent);
						}

						// The value and caption XPaths for the key field are evaluated relative to
						// each item node in CreateIntegrationItems.
						Label lblXPathValueKeyField = new Label();
						lblXPathValueKeyField.Text = "XPath " + SessionData.FieldRelation.KeyField.Caption + " verdi";

						TextBox txtXPathValueKeyField = new TextBox();
						txtXPathValueKeyField.ID = "xpathkeyfieldvalue";
						txtXPathValueKeyField.Width = Unit.Pixel(400);
						this._controls.Add(txtXPathValueKeyField);

						RequiredFieldValidator rfvXPathValueKeyField = new RequiredFieldValidator();
						rfvXPathValueKeyField.Display = ValidatorDisplay.Dynamic;
						rfvXPathValueKeyField.ControlToValidate = txtXPathValueKeyField.ID;
						rfvXPathValueKeyField.ErrorMessage = "*";

						TableRow trXPathKeyField = new TableRow();
						table.Rows.Add(trXPathKeyField);

						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells[0].Controls.Add(lblXPathValueKeyField);
						trXPathKeyField.Cells[1].Controls.Add(txtXPathValueKeyField);
						trXPathKeyField.Cells[2].Controls.Add(rfvXPathValueKeyField);
						trXPathKeyField.Cells[2].Controls.Add(lblXPathKeyFieldError);

						Label lblXPathCaptionKeyField = new Label();
						lblXPathCaptionKeyField.Text = "XPath " + SessionData.FieldRelation.KeyField.Caption + " ledetekst";

						TextBox txtXPathCaptionKeyField = new TextBox();
						txtXPathCaptionKeyField.ID = "xpathkeyfieldcaption";
						txtXPathCaptionKeyField.Width = Unit.Pixel(400);
						this._controls.Add(txtXPathCaptionKeyField);

						RequiredFieldValidator rfvXPathCaptionKeyField = new RequiredFieldValidator();
						rfvXPathCaptionKeyField.Display = ValidatorDisplay.Dynamic;
						rfvXPathCaptionKeyField.ControlToValidate = txtXPathCaptionKeyField.ID;
						rfvXPathCaptionKeyField.ErrorMessage = "*";

						trXPathKeyField = new TableRow();
						table.Rows.Add(trXPathKeyField);

						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells[0].Controls.Add(lblXPathCaptionKeyField);
						trXPathKeyField.Cells[1].Controls.Add(txtXPathCaptionKeyField);
						trXPathKeyField.Cells[2].Controls.Add(rfvXPathCaptionKeyField);

						// Adds one required XPath box per dependent field. The box ID is the
						// field's Name, and that is how BuildDataSet turns it into a
						// dependent-value row instead of an adapter setting.
						if (SessionData.FieldRelation.DependentFields != null && SessionData.FieldRelation.DependentFields.Count > 0)
						{
							for (int i = 0; i < SessionData.FieldRelation.DependentFields.Count; i++)
							{
								// Null entries are passed over without a log entry.
								if (SessionData.FieldRelation.DependentFields[i] != null)
								{
									if (SessionData.FieldRelation.DependentFields[i].Field != null)
									{
										// Dependent fields that are themselves field relations get
										// no XPath row.
										if (SessionData.FieldRelation.DependentFields[i].Field is eDocument.Controls.FieldRelations.FieldRelation)
											continue;

										Label lblXPathDependent = new Label();
										lblXPathDependent.Text = "XPath " + SessionData.FieldRelation.DependentFields[i].Caption;

										TextBox txtXPathDependent = new TextBox();
										txtXPathDependent.ID = SessionData.FieldRelation.DependentFields[i].Field.Name;
										txtXPathDependent.Width = Unit.Pixel(400);
										this._controls.Add(txtXPathDependent);

										RequiredFieldValidator rfvXPathDependent = new RequiredFieldValidator();
										rfvXPathDependent.Display = ValidatorDisplay.Dynamic;
										rfvXPathDependent.ControlToValidate = txtXPathDependent.ID;
										rfvXPathDependent.ErrorMessage = "*";

										trXPathItem = new TableRow();
										table.Rows.Add(trXPathItem);

										trXPathItem.Cells.Add(new TableCell());
										trXPathItem.Cells.Add(new TableCell());
										trXPathItem.Cells.Add(new TableCell());
										trXPathItem.Cells[0].Controls.Add(lblXPathDependent);
										trXPathItem.Cells[1].Controls.Add(txtXPathDependent);
										trXPathItem.Cells[2].Controls.Add(rfvXPathDependent);
									}
									else
									{
										// A dependent field without a Field gets no row. The
										// warning names the relation from the FieldRelationName
										// query-string value and gives the index of the entry.
										log.Warn(Solnozo.Administrator.Common.ErrorCodes1.ERRORCODE1_D130_CALLSUPPORT 
											+ " [ERR2=22020]" 
											+ " [ERR3=33000]"
											+ " The FieldRelation with name = " + HttpContext.Current.Request.QueryString["FieldRelationName"] + " has a DependentField at index = " + i 
											+ ", but the DependentField has no Field. Please ensure that all DependentFields contains a Field. DependentField.Caption = " 
											+ SessionData.FieldRelation.DependentFields[i].Caption);
									}
								}
							}
						}

						Label lblXmlNamespaces = new Label();
						lblXmlNamespaces.Text = "Namespace i XML fil";

						// This box is optional, with no validator. It takes a comma-separated list
						// of prefix=namespace pairs that the XPath boxes above may use.
						TextBox txtXmlNamespaces = new TextBox();
						txtXmlNamespaces.ID = "xmlnamespaces";
						txtXmlNamespaces.Width = Unit.Pixel(400);
						txtXmlNamespaces.MaxLength = 2000;

						Label lblXmlNamespacesExplanation = new Label();
						lblXmlNamespacesExplanation.Text = "Eks. pk=http://www.brreg.org/kommune-v01,rx=http://www.kommune.no/reg-v01";

						TableRow trXmlNamespaces = new TableRow();
						table.Rows.Add(trXmlNamespaces);

						trXmlNamespaces.Cells.Add(new TableCell());
						trXmlNamespaces.Cells.Add(new TableCell());
						trXmlNamespaces.Cells.Add(new TableCell());
						trXmlNamespaces.Cells[0].Controls.Add(lblXmlNamespaces);
						trXmlNamespaces.Cells[1].Controls.Add(txtXmlNamespaces);
						trXmlNamespaces.Cells[2].Controls.Add(lblXmlNamespacesExplanation);
						this._controls.Add(txtXmlNamespaces);

						trXPathKeyField = new TableRow();
						table.Rows.Add(trXPathKeyField);

						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells[1].HorizontalAlign = HorizontalAlign.Right;

						// The fetch action builds the dataset and imports items without saving the
						// adapter.
						LinkButton lnkCreateItems = new LinkButton();
						lnkCreateItems.Text = "[Hent verdier fra XML dokument]";
						lnkCreateItems.Click += new EventHandler(lnkCreateItems_Click);
						trXPathKeyField.Cells[1].Controls.Add(lnkCreateItems);

						trXPathKeyField = new TableRow();
						table.Rows.Add(trXPathKeyField);

						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells.Add(new TableCell());
						trXPathKeyField.Cells[1].HorizontalAlign = HorizontalAlign.Right;

						// The save action builds the same dataset and stores it as an adapter
						// definition.
						LinkButton lnkCreateAdapter = new LinkButton();
						lnkCreateAdapter.Text = "[Lagre XML dokument som kilde]";
						lnkCreateAdapter.Click += new EventHandler(lnkCreateAdapter_Click);
						trXPathKeyField.Cells[1].Controls.Add(lnkCreateAdapter);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors here are only logged, and the page renders whatever was built before the
				// failure.
				log.Error(ex.Message, ex);
			}
		}

		#endregion

		#region CreateIntegrationItems

		/// <summary>
		/// Reads the XML named by the first adapter row and turns each node matched by XPathItem
		/// into an IntegrationItem. All items are sent in one CreateIntegrationItem call. Returns
		/// the number sent, or 0 when nothing usable matched or no adapter row exists. XML, XPath
		/// and service errors propagate to the caller.
		/// </summary>
		private int CreateIntegrationItems(eDocumentDataSet ds)
		{
			log.Debug("CreateIntegrationItems() start");

			int ret = 0;

			if (ds.XmlIntegrationDataApdater.Count > 0)
			{
				if (ds.XmlIntegrationDataApdater[0] != null)
				{
					ConsumerService cs = new ConsumerService();
					CreateIntegrationItemRequest req = new CreateIntegrationItemRequest();
					ArrayList item = new ArrayList();
					// Only row 0 is read; BuildDataSet always adds exactly one adapter row.
					eDocumentDataSet.XmlIntegrationDataApdaterRow adapter = ds.XmlIntegrationDataApdater[0];

					if (log.IsDebugEnabled)
					{
						log.Debug("XmlAdapter.XmlIntegrationDataApdaterID = " + adapter.XmlIntegrationDataApdaterID);
						log.Debug("XmlAdapter.XmlSource = " + adapter.XmlSource);
						log.Debug("XmlAdapter.Name = " + adapter.Name);
						log.Debug("XmlAdapter.Comment = " + adapter.Comment);
						log.Debug("XmlAdapter.FieldRelationName = " + adapter.FieldRelationName);
						log.Debug("XmlAdapter.XPathItem = " + adapter.XPathItem);
						log.Debug("XmlAdapter.XPathKeyFieldCaption = " + adapter.XPathKeyFieldCaption);
						log.Debug("XmlAdapter.XPathKeyFieldValue = " + adapter.XPathKeyFieldValue);
						log.Debug("XmlAdapter.SubscriptionID = " + adapter.SubscriptionID);
						log.Debug("XmlAdapter.eDocumentTemplateID = " + adapter.eDocumentTemplateID);
						log.Debug("XmlAdapter.CreatedByConsumerID = " + adapter.CreatedByConsumerID);
						log.Debug("XmlAdapter.CacheDurationMinutes = " + adapter.CacheDurationMinutes);
						log.Debug("XmlAdapter.CreatedOn = " + adapter.CreatedOn);
					}

					log.Debug("Getting the XPathDocument.");
					// The document is fetched again here, separately from the test load in
					// BuildDataSet, with DTDs skipped.
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.DtdProcessing = DtdProcessing.Ignore;
					XPathDocument doc;
					using (XmlReader reader = XmlReader.Create(adapter.XmlSource, settings))
					{
						doc = new XPathDocument(reader);
					}
					log.Debug("Creating a navigator for the document.");
					XPathNavigator navigator = doc.CreateNavigator();

					// The prefixes of the namespace box ("prefix=uri,prefix=uri") for the XPath expressions below.
					XmlNamespaceManager namespaces = new XmlNamespaceManager(navigator.NameTable);
					// Entries are split on commas, blank ones are dropped, and each entry is cut
					// at its first '=' with both sides trimmed. For example, "pk=ns1, rx=ns2" maps
					// prefix pk to ns1 and rx to ns2. An empty box adds nothing. An entry with no
					// '=' makes Substring throw, which fails the whole import.
					foreach (string ns in adapter.XmlNamespaces.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						namespaces.AddNamespace(ns.Substring(0, ns.IndexOf('=')).Trim(), ns.Substring(ns.IndexOf('=') + 1).Trim());

					log.Debug("Creating an iterator from the navigator.");
					// XPathItem is evaluated from the document root, and every expression below is
					// evaluated relative to each node it selects.
					XPathNodeIterator iterator = navigator.Select(adapter.XPathItem, namespaces);

					log.Debug("Iterating items in the iterator.");
					while (iterator.MoveNext())
					{
						IntegrationItem i = new IntegrationItem();

						XPathNodeIterator keyFieldValue = iterator.Current.Select(adapter.XPathKeyFieldValue, namespaces);
						XPathNodeIterator keyFieldCaption = iterator.Current.Select(adapter.XPathKeyFieldCaption, namespaces);
						// Value and caption nodes are paired in order, and the loop stops when
						// either list runs out, so the last complete pair wins. For example, value
						// nodes "1","2" with one caption node "A" give value "1" and caption "A".
						// If either XPath matches nothing, KeyValue stays null.
						while (keyFieldValue.MoveNext() && keyFieldCaption.MoveNext())
						{
							i.KeyValue = new KeyValue();

							i.KeyValue.CreatedByConsumerID = SessionData.Consumer.ConsumerID;

							i.KeyValue.eDocumentTemplateID = SessionData.eDocumentTemplateID;
							// Line feeds are removed from the node text; other whitespace is kept.
							i.KeyValue.FieldCaption = keyFieldCaption.Current.ToString().Replace("\n", "");
							i.KeyValue.FieldValue = keyFieldValue.Current.ToString().Replace("\n", "");
							i.KeyValue.FieldRelationID = new System.Guid();
							i.KeyValue.FieldRelationName = SessionData.FieldRelation.Name;
							i.KeyValue.KeyValueID = System.Guid.NewGuid();
							i.KeyValue.SubscriptionID = SessionData.SubscriptionID;
							// A ParentKeyValueID request value must parse as a GUID, or the Guid
							// constructor throws and the whole import fails.
							if (!String.IsNullOrEmpty(this.Page.Request["ParentKeyValueID"]))
								i.KeyValue.ParentKeyValueID = new Guid(this.Page.Request["ParentKeyValueID"]);

							if (log.IsDebugEnabled)
							{
								log.Debug("Created KeyValue:");
								log.Debug("Item.KeyValue.FieldValue = " + i.KeyValue.FieldValue);
								log.Debug("Item.KeyValue.FieldCaption = " + i.KeyValue.FieldCaption);
							}
						}

						// An item without a key pair is left out, and the key-field label names
						// both expressions. With several such items, the label keeps the same
						// message.
						if (i.KeyValue == null)
						{
							this.lblXPathKeyFieldError.Text = "Kunne ikke importere verdier. Ingen noder ble returnert for XPath uttrykk " + adapter.XPathKeyFieldValue + " eller " + adapter.XPathKeyFieldCaption;
							log.Warn(ErrorCodes1.ERRORCODE1_D100_DONOTHINGJUSTREPORT 
								+ " [ERR2=22024]"
								+ " [ERR3=33005]"
								+ " [Username = " + SessionData.Consumer.Username + "]"
								+ " No item was found in XML document with the given XPathKeyFieldValue or XPathKeyFieldCaption. XmlSource = " + adapter.XmlSource 
								+ ", XPathItem = " + adapter.XPathItem + ", XPathKeyFieldValue = " + adapter.XPathKeyFieldValue + ", XPathKeyFieldCaption = " + adapter.XPathKeyFieldCaption);
						}
						else
						{
							if (ds.XmlIntegrationDependentFieldValue.Count > 0)
							{
								log.Debug("Found XmlIntegrationDependentFieldValue. Iterating objects.");
								// Slot x matches dependent row x, whose FieldValue holds the XPath
								// typed into that field's box.
								i.DependentValue = new DependentValue[ds.XmlIntegrationDependentFieldValue.Count];
								for (int x = 0; x < ds.XmlIntegrationDependentFieldValue.Count; x++)
								{
									XPathNodeIterator value = iterator.Current.Select(ds.XmlIntegrationDependentFieldValue[x].FieldValue, namespaces);

									// When several nodes match, each overwrites the slot, so the
									// text of the last one is kept.
									while (value.MoveNext())
									{
										i.DependentValue[x] = new DependentValue();
										i.DependentValue[x].DependentValueID = System.Guid.NewGuid();
										i.DependentValue[x].FieldName = ds.XmlIntegrationDependentFieldValue[x].FieldName;
										i.DependentValue[x].FieldValue = value.Current.ToString();
										i.DependentValue[x].KeyValueID = i.KeyValue.KeyValueID;

										if (log.IsDebugEnabled)
										{
											log.Debug("Created DependentValue:");
											log.Debug("Item.DependentValue[" + x + "].FieldValue = " + i.DependentValue[x].FieldValue);
										}
									}

									// When nothing matches, the slot still gets an empty value, so
									// every slot sent is non-null and tied to this item's key
									// value.
									if (i.DependentValue[x] == null)
									{
										i.DependentValue[x] = new DependentValue();
										i.DependentValue[x].DependentValueID = System.Guid.NewGuid();
										i.DependentValue[x].FieldName = ds.XmlIntegrationDependentFieldValue[x].FieldName;
										i.DependentValue[x].FieldValue = System.String.Empty;
										i.DependentValue[x].KeyValueID = i.KeyValue.KeyValueID;
									}
								}
							}
							else
							{
								log.Debug("No dependent values to fetch.");
							}

							item.Add(i);
						}
					}

					// A count of zero covers both an XPathItem that matched nothing and items that
					// all lacked a key pair; both cases show the same no-nodes message. When the
					// count is above zero, all items go to the service in a single request.
					if (item.Count > 0)
					{
						req.IntegrationItem = (IntegrationItem[])item.ToArray(typeof(IntegrationItem));
						cs.CreateIntegrationItem(req);
						ret = item.Count;
					}
					else
					{
						this.lblXPathItemError.Text = "Ingen noder i dokumentet tilsvarer dette uttrykket";
						log.Warn(ErrorCodes1.ERRORCODE1_D100_DONOTHINGJUSTREPORT 
							+ " [ERR2=22024]"
							+ " [ERR3=33004]"
							+ " [Username = " + SessionData.Consumer.Username + "]"
							+ " No items were found in XML document with the given XPathItem. XmlSource = " + adapter.XmlSource + ", XPathItem = " + adapter.XPathItem);
					}
				}
			}
			else
			{
				log.Debug("No XmlIntegrationDataApdater in dataset.");
			}

			log.Debug("CreateIntegrationItems() end");

			return ret;
		}

		#endregion

		#region BuildDataSet

		/// <summary>
		/// Collects the form into a new dataset with one adapter row, plus one dependent-value row
		/// per dependent-field box. It then checks that XmlSource is an http or https URL serving
		/// loadable XML. When that check fails, it sets lblXmlUrlError and returns null, so callers
		/// treat null as an error already shown. Requires SessionData's FieldRelation and Consumer
		/// to be set.
		/// </summary>
		private eDocumentDataSet BuildDataSet()
		{
			// Clears messages left from an earlier postback before any new ones are set.
			this.lblXmlUrlError.Text = string.Empty;
			this.lblXPathItemError.Text = string.Empty;
			this.lblXPathKeyFieldError.Text = string.Empty;
			this.lblAdapterNameError.Text = string.Empty;

			eDocumentDataSet ds = new eDocumentDataSet();
			// With constraint checking off, the row is added to its table before its ID and other
			// columns are filled in.
			ds.EnforceConstraints = false;
			eDocumentDataSet.XmlIntegrationDataApdaterRow adapter = ds.XmlIntegrationDataApdater.NewXmlIntegrationDataApdaterRow();
			ds.XmlIntegrationDataApdater.AddXmlIntegrationDataApdaterRow(adapter);
			adapter.XmlIntegrationDataApdaterID = System.Guid.NewGuid();
			adapter.Comment = System.String.Empty;
			adapter.CreatedByConsumerID = SessionData.Consumer.ConsumerID;
			adapter.CreatedOn = System.DateTime.Now;
			// Every new adapter gets a cache time of 60 minutes.
			adapter.CacheDurationMinutes = 60;
			adapter.eDocumentTemplateID = SessionData.eDocumentTemplateID;
			adapter.SubscriptionID = SessionData.SubscriptionID;
			adapter.Comment = string.Empty;
			adapter.FieldRelationName = SessionData.FieldRelation.Name;
			if (SessionData.FieldRelation.ParentFieldRelation != null)
				adapter.ParentFieldRelationName = SessionData.FieldRelation.ParentFieldRelation.Name;

			// Boxes are matched by fixed ID. Any other ID is taken as a dependent field's Name,
			// and its text becomes that field's XPath in a dependent-value row linked to this
			// adapter's ID.
			for (int i = 0; i < this._controls.Count; i++)
			{
				TextBox txt = _controls[i] as TextBox;
				if (txt != null)
				{
					if (txt.ID == "xpathitem")
						adapter.XPathItem = txt.Text;
					else if (txt.ID == "xmlsource")
						adapter.XmlSource = txt.Text;
					else if (txt.ID == "xpathkeyfieldvalue")
						adapter.XPathKeyFieldValue = txt.Text;
					else if (txt.ID == "xpathkeyfieldcaption")
						adapter.XPathKeyFieldCaption = txt.Text;
					else if (txt.ID == "adaptername")
						adapter.Name = txt.Text;
					else if (txt.ID == "xmlnamespaces")
						adapter.XmlNamespaces = txt.Text;
					else if (txt.ID == "xpathparent")
					{
						if (!String.IsNullOrEmpty(txt.Text))
							adapter.XPathParent = txt.Text;
					}
					else
					{
						eDocumentDataSet.XmlIntegrationDependentFieldValueRow depvalue = ds.XmlIntegrationDependentFieldValue.NewXmlIntegrationDependentFieldValueRow();
						ds.XmlIntegrationDependentFieldValue.AddXmlIntegrationDependentFieldValueRow(depvalue);

						depvalue.XmlIntegrationDependentFieldValueID = System.Guid.NewGuid();
						depvalue.FieldName = txt.ID;
						depvalue.FieldValue = txt.Text;
						depvalue.XmlIntegrationDataApdaterID = adapter.XmlIntegrationDataApdaterID;
					}
				}
			}

			try
			{
				// The loaded document is not kept; loading only proves the URL can be read and
				// parsed as XML. External resolution and DTD processing are both off.
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Ignore;
				// Only a web address is fetched, never a local file or another scheme.
				Uri source = new Uri(adapter.XmlSource);
				if (source.Scheme != Uri.UriSchemeHttp && source.Scheme != Uri.UriSchemeHttps)
					throw new ArgumentException("The XML source must be an http or https URL: " + adapter.XmlSource);
				using (XmlReader reader = XmlReader.Create(adapter.XmlSource, settings))
				{
					doc.Load(reader);
				}
			}
			catch (Exception ex)
			{
				this.lblXmlUrlError.Text = "Kunne ikke åpne XML dokument på URL = " + adapter.XmlSource;
				log.Warn("End-user encountered an error when trying to create an XmlDataAdapter for XML Source = " + adapter.XmlSource, ex);
				return null;
			}

			return ds;
		}

		#endregion

		#region Event handler: lnkCreateItems_Click

		/// <summary>
		/// Runs an import only, without saving. Any exception from building the dataset or
		/// importing is logged with the D100 code and reported through ItemEvent with a false flag.
		/// A count of 0 raises no event, so the labels set by BuildDataSet or
		/// CreateIntegrationItems are the only feedback.
		/// </summary>
		private void lnkCreateItems_Click(object sender, EventArgs e)
		{
			try
			{
				eDocumentDataSet ds = BuildDataSet();
				if (ds != null)
				{
					int itemCount = CreateIntegrationItems(ds);
					if (itemCount > 0)
					{
						ItemEventArgs eea = new ItemEventArgs(true, "Importerte " + itemCount + " objekter.");
						OnItemEvent(eea);
					}
					else
					{
						//Do nothing.
					}
				}
				else
				{
					//Do nothing.
				}
			}
			catch (Exception ex)
			{
				log.Error(ErrorCodes1.ERRORCODE1_D100_DONOTHINGJUSTREPORT 
					+ " [ERR2=22024]"
					+ " [ERR3=33000]"
					+ " [Username = " + SessionData.Consumer.Username + "] Error when trying to create IntegrationItems for XmlIntegrationDataAdapter: " + ex.Message, ex);

				ItemEventArgs eea = new ItemEventArgs(false, "En feil oppstod. Vennligst forsøk igjen senere: " + ex.Message);
				OnItemEvent(eea);
			}
		}

		#endregion

		#region Event handler: lnkCreateAdapter_Click

		/// <summary>
		/// Saves the adapter definition through the consumer service. BuildDataSet runs outside the
		/// try block, so only the save itself is caught here. On success, ItemEvent is raised
		/// first, then ItemCreated.
		/// </summary>
		private void lnkCreateAdapter_Click(object sender, EventArgs e)
		{
			eDocumentDataSet ds = BuildDataSet();
			if (ds != null)
			{
				try
				{
					ConsumerService cs = new ConsumerService();
					cs.CreateXmlIntegrationAdapter(ds);
					ItemEventArgs eea = new ItemEventArgs(true, "XML kilde lagret.");
					OnItemEvent(eea);
					OnItemCreated(new EventArgs());
				}
				catch (Exception ex)
				{
					// Duplicates are recognised by the unique index name inside the exception
					// message. The first index name is reported on the name label and the second
					// on the URL label; neither case raises ItemEvent.
					if (ex.Message.IndexOf("IX_XmlIntegrationDataApdater_CreatedByConsumerID_Name_SubscriptionID") > -1)
					{
						lblAdapterNameError.Text = "En XML kilde med dette navnet finnes allerede. Velg et annet navn.";
					}
					else if (ex.Message.IndexOf("IX_XmlIntegrationDataApdater_CreatedByConsumerID_SubscriptionID_XmlSource_FieldRelationName") > -1)
					{
						lblXmlUrlError.Text = "Denne XML kilden er allerede lagt til.";
					}
					else
					{
						// Any other failure reaches the host with a false flag and the raw
						// exception message.
						ItemEventArgs eea = new ItemEventArgs(false, "En feil oppstod: " + ex.Message);
						OnItemEvent(eea);
					}
				}
			}
		}

		#endregion		

		#endregion
	}
}

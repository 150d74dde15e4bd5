/*
 * Builds the header row whose columns the Adapter rows fill, using the field relation held in the
 * session. The columns are: name, item XPath, an optional parent XPath when the relation has a
 * parent, the key value and caption, one column per dependent field that HasColumn accepts, the
 * XML source, the namespaces, and a spacer above the rows' button cell. HasColumn is shared with
 * Adapter, so header columns and row cells are counted by the same rule.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Common.Logging;

using eDocument.Controls.FieldRelations;
using eDocument.Core;

namespace Solnozo.Administrator.Controls.FieldRelation.XmlAdapter
{
    /// <summary>
    /// This class display the columns for the items.
    /// </summary>
    internal sealed class AdapterHeader : TableRow, INamingContainer
    {
        private static ILog log = LogManager.GetLogger(typeof(AdapterHeader).FullName);

        public AdapterHeader()
        {
        }

        /// <summary>
        /// Whether the session relation's dependent field at this index has a column: empty entries
        /// and fields that are themselves field relations have none. Adapter makes its cells by the
        /// same rule.
        /// </summary>
        internal static bool HasColumn(int i)
        {
            // The index must be below DependentFields.Count. Every caller loops within that bound,
            // so the list is never read past its end here.
            DependentField field = SessionData.FieldRelation.DependentFields[i];
            return field != null && !(field.Field is eDocument.Controls.FieldRelations.FieldRelation);
        }

        /// <summary>
        /// Builds nothing unless the session has both a field relation and a key field. Example: a
        /// relation with a parent and two dependent fields that have columns gives 5 leading
        /// columns, 2 dependent columns and 3 trailing ones, 10 in all.
        /// </summary>
        protected override void CreateChildControls()
        {
            try
            {
                base.CreateChildControls();
                log.Debug("CreateChildControls() start");


                this.HorizontalAlign = HorizontalAlign.Left;

                if (SessionData.FieldRelation != null)
                {
                    if (SessionData.FieldRelation.KeyField != null)
                    {
                        // Name column
                        TableHeaderCell th = new TableHeaderCell();
                        Label lbl = new Label();
                        lbl.Text = "Navn";
                        th.Controls.Add(lbl);
                        th.VerticalAlign = VerticalAlign.Middle;
                        this.Cells.Add(th);

                        // Item XPath
                        th = new TableHeaderCell();
                        lbl = new Label();
                        // The relation caption is HTML-encoded before it is joined into the label
                        // text.
                        lbl.Text = "XPath " + System.Web.HttpUtility.HtmlEncode(SessionData.FieldRelation.Caption);
                        th.Controls.Add(lbl);
                        th.VerticalAlign = VerticalAlign.Middle;
                        this.Cells.Add(th);

                        // XPath Parent
                        if (SessionData.FieldRelation.ParentFieldRelation != null)
                        {
                            // The condition matches the one Adapter uses for its parent cell, so
                            // the key columns stay aligned in both cases.
                            th = new TableHeaderCell();
                            lbl = new Label();
                            lbl.Text = "XPath fremmednøkkel";
                            th.Controls.Add(lbl);
                            th.VerticalAlign = VerticalAlign.Middle;
                            this.Cells.Add(th);
                        }

                        // XPathValue
                        th = new TableHeaderCell();
                        lbl = new Label();
                        // The key field's caption sets the labels of both key columns.
                        lbl.Text = "XPath " + SessionData.FieldRelation.KeyField.Caption + " verdi";
                        th.Controls.Add(lbl);
                        th.VerticalAlign = VerticalAlign.Middle;
                        this.Cells.Add(th);

                        // XPathCaption
                        th = new TableHeaderCell();
                        lbl = new Label();
                        lbl.Text = "XPath " + SessionData.FieldRelation.KeyField.Caption + " ledetekst";
                        th.Controls.Add(lbl);
                        th.VerticalAlign = VerticalAlign.Middle;
                        this.Cells.Add(th);

                        // Adding a TableHeaderCell per dependent HcField
                        if (SessionData.FieldRelation.DependentFields != null && SessionData.FieldRelation.DependentFields.Count != 0)
                        {
                            // This loop runs in the same order as the cell loops in Adapter, so a
                            // row's dependent cells appear in the header's column order.
                            for (int i = 0; i < SessionData.FieldRelation.DependentFields.Count; i++)
                            {
                                // Dependent fields that are themselves field relations get no
                                // header column; Adapter leaves them out of its cells too.
                                if (!HasColumn(i))
                                    continue;

                                if (SessionData.FieldRelation.DependentFields[i] != null)
                                {
                                    th = new TableHeaderCell();
                                    lbl = new Label();
                                    lbl.Text = SessionData.FieldRelation.DependentFields[i].Caption;
                                    th.Controls.Add(lbl);
                                    th.VerticalAlign = VerticalAlign.Middle;
                                    this.Cells.Add(th);
                                }
                            }
                        }

                        // XmlSource
                        th = new TableHeaderCell();
                        lbl = new Label();
                        lbl.Text = "URL til XML fil";
                        th.Controls.Add(lbl);
                        th.VerticalAlign = VerticalAlign.Middle;
                        this.Cells.Add(th);

                        // XmlNamespaces
                        th = new TableHeaderCell();
                        lbl = new Label();
                        lbl.Text = "Namespace i XML fil";
                        th.Controls.Add(lbl);
                        th.VerticalAlign = VerticalAlign.Middle;
                        this.Cells.Add(th);


                        // Dummy column for spacing
                        th = new TableHeaderCell();
                        // The fixed-width spacer sits above the cell that holds each row's action
                        // buttons.
                        th.Width = Unit.Pixel(100);
                        this.Cells.Add(th);
                    }
                }

                log.Debug("CreateChildControls() end");
            }
            catch
            {
                throw;
            }
        }
    }
}

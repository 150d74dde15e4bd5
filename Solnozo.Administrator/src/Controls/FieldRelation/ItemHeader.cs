/*
 * Builds the header row of the integration item table and sorts the session's item list when a
 * heading is clicked. CreateChildControls adds the headings in this order: the optional sequence
 * columns, the key field as one or two columns, one column per dependent field, the from and to
 * dates, and an empty button column. Each sortable heading is a LinkButton that carries its column
 * name. Its handler sets or flips the sort column and direction kept in the session, sorts
 * SessionData.IntegrationItems with ItemComparer, and raises Sorted so that the owner can rebuild
 * its rows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Common.Logging;

using eDocument.Controls.FieldRelations;
using eDocument.Core;
using Solnozo.Administrator.Common;

namespace Solnozo.Administrator.Controls.FieldRelation
{
    /// <summary>
    /// This class display the columns for the items. Its cells follow the cells of Item; a click on
    /// a column heading sorts SessionData.IntegrationItems by that column.
    /// </summary>
    internal sealed class ItemHeader : TableRow, INamingContainer
    {
        private static ILog log = LogManager.GetLogger(typeof(ItemHeader).FullName);

        public event EventHandler Sorted;

        /// <summary>
        /// The column the items are sorted by (see ItemComparer.SortColumn); kept per session.
        /// </summary>
        public static string CurrentSortColumn
        {
            // Falls back to keyfieldcaption when nothing is stored, so the first click on that
            // heading finds it already current and sorts descending rather than ascending.
            get { return (string)HttpContext.Current.Session[SessionKeys.SORTCOLUMN] ?? "keyfieldcaption"; }
            set { HttpContext.Current.Session[SessionKeys.SORTCOLUMN] = value; }
        }

        public static bool CurrentSortOrderIsAsc
        {
            // Ascending is stored as the absence of the SORTDESCENDING key, so a new session
            // starts ascending and only setting false writes a value.
            get { return HttpContext.Current.Session[SessionKeys.SORTDESCENDING] == null; }
            set
            {
                if (value)
                    HttpContext.Current.Session.Remove(SessionKeys.SORTDESCENDING);
                else
                    HttpContext.Current.Session[SessionKeys.SORTDESCENDING] = true;
            }
        }

        public ItemHeader()
        {
        }

        private void AddColumn(string text, string sortColumn)
        {
            TableHeaderCell th = new TableHeaderCell();
            th.VerticalAlign = VerticalAlign.Middle;
            // With a custom sort order the items keep their sequence, so no column sorts.
            if (sortColumn != null && !SessionData.UseSpecificSortSequence)
            {
                LinkButton lnk = new LinkButton();
                // The text is encoded here because a LinkButton writes its Text into the page as
                // HTML.
                lnk.Text = HttpUtility.HtmlEncode(text);
                lnk.CommandArgument = sortColumn;
                // Lets a sort click post back even when validators elsewhere on the page fail.
                lnk.CausesValidation = false;
                // The handler is attached each time the row is built, so the row has to be
                // recreated on the postback for the click to reach lnkSort_Command.
                lnk.Command += new CommandEventHandler(lnkSort_Command);
                th.Controls.Add(lnk);
            }
            else
            {
                // A null sort column, as for the two blank up and down columns, also ends up in
                // this plain-text branch.
                th.Text = HttpUtility.HtmlEncode(text);
            }
            this.Cells.Add(th);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            log.Debug("CreateChildControls() start");

            this.HorizontalAlign = HorizontalAlign.Left;

            // Without a field relation or key field the row gets no cells at all.
            if (SessionData.FieldRelation != null && SessionData.FieldRelation.KeyField != null)
            {
                string keyCaption = SessionData.FieldRelation.KeyField.Caption;

                // Sequence, up and down
                if (SessionData.UseSpecificSortSequence)
                {
                    // This heading gets a sort argument, but AddColumn still shows it as plain
                    // text, because this branch runs only when UseSpecificSortSequence is true.
                    AddColumn("Rekkefølge", "sequence");
                    AddColumn(string.Empty, null);
                    AddColumn(string.Empty, null);
                }

                if (ModulHjelper.HasTwoKeyValueFields(SessionData.Consumer))
                {
                    // With two key value fields, value and caption each get their own column, and
                    // each sorts on its own key.
                    AddColumn(keyCaption + " verdi", "keyfieldvalue");
                    AddColumn(keyCaption + " ledetekst", "keyfieldcaption");
                }
                else
                {
                    AddColumn(keyCaption, "keyfieldcaption");
                }

                // One column per dependent field, nested field relations included, as in Item.
                if (SessionData.FieldRelation.DependentFields != null)
                {
                    foreach (DependentField df in SessionData.FieldRelation.DependentFields)
                    {
                        // The dependent field's name is the sort key that ItemComparer receives
                        // for this column.
                        AddColumn(df.Caption, df.Field.Name);
                    }
                }

                AddColumn("Fra dato", "___from");
                AddColumn("Til dato", "___to");

                // Dummy column for the buttons
                TableHeaderCell th = new TableHeaderCell();
                // Added directly rather than through AddColumn, so it never sorts and has no text.
                th.Width = Unit.Pixel(100);
                this.Cells.Add(th);
            }

            log.Debug("CreateChildControls() end");
        }

        private void lnkSort_Command(object sender, CommandEventArgs e)
        {
            string column = (string)e.CommandArgument;
            // Example: when the items are sorted by ___from ascending, a click on ___from gives
            // descending, and a following click on ___to gives ___to ascending.
            if (column == CurrentSortColumn)
            {
                CurrentSortOrderIsAsc = !CurrentSortOrderIsAsc;
            }
            else
            {
                CurrentSortColumn = column;
                CurrentSortOrderIsAsc = true;
            }

            // The comparer reads the values just stored, so the session list order and the session
            // sort state agree after the click.
            ItemComparer comparer = new ItemComparer();
            comparer.SortColumn = CurrentSortColumn;
            comparer.Ascending = CurrentSortOrderIsAsc;
            // Sorts the session list in place. The rows already built are not touched here, which
            // is why Sorted is raised for the owner to rebuild them.
            SessionData.IntegrationItems.Sort(comparer);

            if (Sorted != null)
            {
                Sorted(this, EventArgs.Empty);
            }
        }
    }
}

/*
 * Shows the session's integration items as a table: a header row, then one Item row for each
 * non-null entry of SessionData.IntegrationItems. The rows are rebuilt from the session list each
 * time CreateChildControls runs, whether ASP.NET calls it or Update does, as after the header has
 * sorted the list. Updates and deletes raised by the item rows are passed on as this list's own
 * events, with the list as sender, so a page needs to subscribe only here.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Common.Logging;

using eDocument.Consumer.Service;

namespace Solnozo.Administrator.Controls.FieldRelation
{
    /// <summary>
    /// This class will display a table and load its values from the SessionData.IntegrationItems.
    /// </summary>
    internal sealed class ItemList : Table, INamingContainer
    {
        public event EventHandler ItemUpdated;
        public event EventHandler ItemDeleted;

        private static ILog log = LogManager.GetLogger(typeof(ItemList).FullName);

        private bool _enableEdit = true;

        /// <summary>
        /// Passed on to every Item; false hides the delete and edit buttons.
        /// </summary>
        public bool EnableEdit
        {
            get { return _enableEdit; }
            set { _enableEdit = value; }
        }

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

        public ItemList() : base()
        {
            this.Width = Unit.Percentage(90);
        }

        /// <summary>
        /// Rebuilds every row from SessionData.IntegrationItems.
        /// </summary>
        public void Update()
        {
            this.CreateChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Clears first because this runs again on every Update; without the clear, the header
            // and items would be appended a second time.
            this.Rows.Clear();

            log.Debug("CreateChildControls() start");

            // A missing or empty list leaves the table without rows, not even a header.
            if (SessionData.IntegrationItems != null && SessionData.IntegrationItems.Count != 0)
            {
                ItemHeader header = new ItemHeader();
                header.Sorted += new EventHandler(header_Sorted);
                this.Rows.Add(header);

                // ToArray(typeof(IntegrationItem)) copies the list into a typed array and throws
                // if any entry is of another type.
                IntegrationItem[] items = (IntegrationItem[])SessionData.IntegrationItems.ToArray(typeof(IntegrationItem));
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] != null)
                    {
                        Item item = new Item(items[i]);
                        item.EnableEdit = this.EnableEdit;
                        // Every rebuild creates new Item rows with new handlers; the old rows go
                        // away with Rows.Clear.
                        item.ItemUpdated += new EventHandler(item_ItemUpdated);
                        item.ItemDeleted += new EventHandler(item_ItemDeleted);
                        this.Rows.Add(item);

                        // Shading follows the list index, not the row count, and a skipped null
                        // still uses up its index. Example: with items at 0 and 2 and a null at 1,
                        // both shown rows are gray and sit next to each other.
                        if (i % 2 == 0)
                        {
                            item.BackColor = System.Drawing.Color.LightGray;
                        }
                    }
                }
            }

            log.Debug("CreateChildControls() end");
        }

        private void header_Sorted(object sender, EventArgs e)
        {
            // Rebuilds because the header sorted SessionData.IntegrationItems in place.
            this.Update();
        }

        private void item_ItemUpdated(object sender, EventArgs e)
        {
            this.OnItemUpdated(e);
        }

        private void item_ItemDeleted(object sender, EventArgs e)
        {
            this.OnItemDeleted(e);
        }
    }
}

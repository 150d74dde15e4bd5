/*
 * Shows all XML adapters held in the session as a table: one AdapterHeader row, then one Adapter
 * row per adapter. Every rebuild clears the rows and creates them again from the session, so
 * changes to the session collection appear after CreateChildControls or Update runs. The update
 * and delete events from each row are re-raised from this table for the page to handle.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Common.Logging;

using eDocument.Consumer;
using eDocument.Consumer.Service;

namespace Solnozo.Administrator.Controls.FieldRelation.XmlAdapter
{
    /// <summary>
    /// This class will display a table and load its values from the SessionData.XmlAdapters.
    /// </summary>
    internal sealed class AdapterList : Table, INamingContainer
    {
        /// <summary>
        /// Re-raised with this table as the sender, so subscribers cannot tell from the sender
        /// which row changed.
        /// </summary>
        public event EventHandler ItemUpdated;
        public event EventHandler ItemDeleted;

        private static ILog log = LogManager.GetLogger(typeof(AdapterList).FullName);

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
        /// <summary>
        /// The table takes 90 percent of the width of its container.
        /// </summary>
        public AdapterList() : base()
        {
            this.Width = Unit.Percentage(90);
        }

        /// <summary>
        /// The owning page can call this after changing SessionData.XmlAdapters, for example after
        /// a row was deleted, so that the table shows the new contents.
        /// </summary>
        public void Update()
        {
            this.CreateChildControls();
        }

        protected override void CreateChildControls()
        {
            try
            {
                base.CreateChildControls();
                // The old header and adapter rows are removed, so repeated calls do not stack
                // rows.
                this.Rows.Clear();

                log.Debug("CreateChildControls() start");

                // The header row is added only when there is at least one adapter, so an empty
                // collection renders an empty table.
                if (SessionData.XmlAdapters != null && SessionData.XmlAdapters.Count != 0)
                {
                    AdapterHeader ah = new AdapterHeader();
                    this.Rows.Add(ah);

                    // ToArray with a Type copies the session collection into a typed array. It
                    // throws if an element is of another type.
                    eDocument.Consumer.Service.XmlAdapter[] adapters = (eDocument.Consumer.Service.XmlAdapter[])SessionData.XmlAdapters.ToArray(typeof(eDocument.Consumer.Service.XmlAdapter));
                    log.Debug("SessionData.XmlAdapters contains " + adapters.Length + " adapters.");

                    if (adapters != null && adapters.Length != 0)
                    {
                        for (int i = 0; i < adapters.Length; i++)
                        {
                            if (adapters[i] != null)
                            {
                                Adapter adapter = new Adapter(adapters[i]);
                                // The rows are recreated on every build, and the handlers are
                                // attached to each new row.
                                adapter.ItemUpdated += new EventHandler(item_ItemUpdated);
                                adapter.ItemDeleted += new EventHandler(item_ItemDeleted);
                                this.Rows.Add(adapter);

                                // Shading follows the array index: the first adapter row is grey.
                                // A skipped null entry still uses up its index.
                                if (i % 2 == 0)
                                {
                                    adapter.BackColor = System.Drawing.Color.LightGray;
                                }
                            }
                        }
                    }
                    else
                        log.Debug("SessionData.XmlAdapters is null or contains no items.");
                }

                log.Debug("CreateChildControls() end");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the event on with the same EventArgs.
        /// </summary>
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

/*
 * Orders IntegrationItems for a non-generic sort. A string is extracted from each item by
 * SortColumn and then compared. When SessionData.UseSpecificSortSequence is set, both strings are
 * compared as integers and Ascending is ignored. Otherwise the date columns compare as DateTime
 * values and every other column compares as a case-insensitive string, with Ascending false
 * reversing the operands.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using eDocument.Consumer.Service;

namespace Solnozo.Administrator.Controls.FieldRelation
{
    /// <summary>
    /// Sort IntegrationItems by KeyFieldCaption/KeyFieldValue, sequence, dates and dependent fields.
    /// </summary>

    internal sealed class ItemComparer : IComparer
    {

        /// <summary>
        /// Recognised keys are keyfieldcaption, keyfieldvalue, sequence, ___from and ___to, matched
        /// case-sensitively. Any other value is taken as a dependent field name.
        /// </summary>
        public string SortColumn
        {
            set{ _sortColumn = value;} 
            get{ return _sortColumn;}
        }

        public bool Ascending
        {
            set{ _ascending = value;} 
            get{ return _ascending;}
        }

        public ItemComparer()
        {
        }
        
        /// <summary>
        /// Both arguments must be IntegrationItems, or the casts throw.
        /// </summary>
        public int Compare(object a, object b)
        {
            int result = 0;
            
            IntegrationItem itemX=(IntegrationItem)a;
            IntegrationItem itemY=(IntegrationItem)b;

            string x = GetSortValue(itemX);
            string y = GetSortValue(itemY);

            if (SessionData.UseSpecificSortSequence)
            {
                //sequence
                result = Convert.ToInt32(x) - Convert.ToInt32(y);
            }
            else
            {
                if (Ascending)
                {
                    if (SortColumn == "___from" || SortColumn == "___to")
                    {
                        //sammenlign ved bruk av datetime
                        DateTime dateTimeX; DateTime dateTimeY;
                        // A failed parse leaves DateTime.MinValue, so missing or unreadable dates
                        // sort first when ascending.
                        DateTime.TryParse(x, out dateTimeX);
                        DateTime.TryParse(y, out dateTimeY);

                        result = DateTime.Compare(dateTimeX, dateTimeY);
                    }
                    else
                        result = string.Compare(x, y, true);
                }
                else
                {
                    if (SortColumn == "___from" || SortColumn == "___to")
                    {
                        //sammenlign ved bruk av datetime
                        DateTime dateTimeX; DateTime dateTimeY;
                        DateTime.TryParse(x, out dateTimeX);
                        DateTime.TryParse(y, out dateTimeY);

                        result = DateTime.Compare(dateTimeY, dateTimeX);
                    }
                    else
                        result = string.Compare(y, x, true);
                }
            }

            return result;
        }

		#region Private

		private string _sortColumn;
		private bool _ascending;

		/// <summary>
		/// Returns an empty string when no dependent value matches SortColumn. When several match,
		/// the first one wins.
		/// </summary>
		private string GetSortValue(IntegrationItem item)
		{
			string sortValue = String.Empty;
			
			// KeyValueCaption
			if(_sortColumn == "keyfieldcaption")
			{
				sortValue = item.KeyValue.FieldCaption;
			}
			// KeyValue
			else if(_sortColumn == "keyfieldvalue")
			{
				sortValue = item.KeyValue.FieldValue;
			}
			// Sequence
			else if (_sortColumn == "sequence")
			{
				sortValue = item.KeyValue.Sequence.ToString();
			}
            //From date
			else if (_sortColumn == "___from")
			{
				sortValue = item.KeyValue.StartDate;
			}
            //To date
            else if (_sortColumn == "___to")
			{
				sortValue = item.KeyValue.EndDate;
			}
			else
			{
				if(item.DependentValue != null && item.DependentValue.Length != 0)
				{
					for(int i=0; i<item.DependentValue.Length; i++)
					{
						if(item.DependentValue[i] != null)
						{
							if(item.DependentValue[i].FieldName == SortColumn )
							{
								sortValue = item.DependentValue[i].FieldValue;
								break;
							}
						}
					}
				}
			}

			return sortValue;
		}
		#endregion
    }
}

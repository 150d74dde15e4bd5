/*
 * Typed static accessors over the current HTTP session, each stored under its own SessionKeys key.
 * They need HttpContext.Current and its Session to exist. Getters cast the stored object: Guid
 * properties return Guid.Empty when unset, and reference properties return null. IsLoggedIn counts
 * a user as logged in when a consumer is stored.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using eDocument.Core.Services.Service;
using eDocument.Consumer;
using eDocument.Controls;
using eDocument.Controls.FieldRelations;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Common;


namespace Solnozo.Administrator
{
	/// <summary>
	/// Static-only holder; the private constructor below prevents instances.
	/// </summary>
	internal sealed class SessionData
	{
        public static eDocument.Core.Services.Service.Consumer Consumer
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.CONSUMER] = value;
			}
            get
            {
                // A direct cast: an unset key gives null, and a value of another type throws
                // InvalidCastException.
                return (eDocument.Core.Services.Service.Consumer)HttpContext.Current.Session[SessionKeys.CONSUMER];
            }
		}


		public static FieldRelation FieldRelation
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.FIELDRELATION] = value;
			}
			get
			{
				return (FieldRelation)HttpContext.Current.Session[SessionKeys.FIELDRELATION];
			}
		}


		public static string CategoryName
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.CATEGORYNAME] = value;
			}
			get
			{
				return (string)HttpContext.Current.Session[SessionKeys.CATEGORYNAME];
			}
		}

		public static Guid SubscriptionID
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.SUBSCRIPTIONID] = value;
			}
			get
			{
				// Guid.Empty stands in for an unset ID, because unboxing null to Guid would throw.
				Guid g = Guid.Empty;
				if (HttpContext.Current.Session[SessionKeys.SUBSCRIPTIONID] != null)
				{
					g = (Guid)HttpContext.Current.Session[SessionKeys.SUBSCRIPTIONID];
				}
				return g;
			}
		}

		public static ArrayList IntegrationItems
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.INTEGRATIONITEMS] = value;
			}
			get
			{
				// Null when no list has been stored yet.
				ArrayList integrationItems = null;
				if (HttpContext.Current.Session[SessionKeys.INTEGRATIONITEMS] != null)
				{
					integrationItems = (ArrayList)HttpContext.Current.Session[SessionKeys.INTEGRATIONITEMS];
				}
				return integrationItems;
			}
		}

		public static ArrayList XmlAdapters
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.XMLADAPTERS] = value;
			}
			get
			{
				ArrayList adapters = null;
				if (HttpContext.Current.Session[SessionKeys.XMLADAPTERS] != null)
				{
					adapters = (ArrayList)HttpContext.Current.Session[SessionKeys.XMLADAPTERS];
				}
				return adapters;
			}
		}


		public static string eDocumentTemplateName
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.TEMPLATENAME] = value;
			}
			get
			{
				return (string)HttpContext.Current.Session[SessionKeys.TEMPLATENAME];
			}
		}


		public static Guid eDocumentTemplateID
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.TEMPLATEID] = value;
			}
			get
			{
				Guid g = Guid.Empty;
				if (HttpContext.Current.Session[SessionKeys.TEMPLATEID] != null)
				{
					g = (Guid)HttpContext.Current.Session[SessionKeys.TEMPLATEID];
				}
				return g;
			}
		}


		public static eDocumentDataSet CategoriesTemplatesDataSet
		{
			set
			{
				HttpContext.Current.Session[SessionKeys.CATEGORIESTEMPLATESDATASET] = value;
			}
			get
			{
				return (eDocumentDataSet)HttpContext.Current.Session[SessionKeys.CATEGORIESTEMPLATESDATASET];
			}
		}


		public static bool IsLoggedIn()
		{
            // Checks for a missing session first, so the Consumer getter is never reached without
            // one.
            if (HttpContext.Current.Session == null) return false;

			return (Consumer != null);
        }

        public static bool UseSpecificSortSequence 
        {
            // The flag is true when the key is present; the stored value itself is never read.
            get { return HttpContext.Current.Session[useSpecificSortSequence] != null; }
            set 
            {
                // False is never stored; it removes the key, which makes the getter return false.
                if (value)
                    HttpContext.Current.Session[useSpecificSortSequence] = value;
                else HttpContext.Current.Session.Remove(useSpecificSortSequence);
            }
        }
        private const string useSpecificSortSequence = "useSpecificSortSequence";

        private SessionData(){}
}
}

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


namespace Solnozo.Administrator
{
	internal sealed class SessionData
	{
        public static eDocument.Core.Services.Service.Consumer Consumer
		{
			set
			{
				HttpContext.Current.Session["__consumer"] = value;
			}
            get
            {
                return (eDocument.Core.Services.Service.Consumer)HttpContext.Current.Session["__consumer"];
            }
		}


		public static FieldRelation FieldRelation
		{
			set
			{
				HttpContext.Current.Session["__fldrel"] = value;
			}
			get
			{
				return (FieldRelation)HttpContext.Current.Session["__fldrel"];
			}
		}


		public static string CategoryName
		{
			set
			{
				HttpContext.Current.Session["__ctgnm"] = value;
			}
			get
			{
				return (string)HttpContext.Current.Session["__ctgnm"];
			}
		}

		public static Guid SubscriptionID
		{
			set
			{
				HttpContext.Current.Session["__subid"] = value;
			}
			get
			{
				Guid g = Guid.Empty;
				if (HttpContext.Current.Session["__subid"] != null)
				{
					g = (Guid)HttpContext.Current.Session["__subid"];
				}
				return g;
			}
		}

		public static ArrayList IntegrationItems
		{
			set
			{
				HttpContext.Current.Session["__intgitms"] = value;
			}
			get
			{
				ArrayList integrationItems = null;
				if (HttpContext.Current.Session["__intgitms"] != null)
				{
					integrationItems = (ArrayList)HttpContext.Current.Session["__intgitms"];
				}
				return integrationItems;
			}
		}

		public static ArrayList XmlAdapters
		{
			set
			{
				HttpContext.Current.Session["__xmladpts"] = value;
			}
			get
			{
				ArrayList adapters = null;
				if (HttpContext.Current.Session["__xmladpts"] != null)
				{
					adapters = (ArrayList)HttpContext.Current.Session["__xmladpts"];
				}
				return adapters;
			}
		}


		public static string eDocumentTemplateName
		{
			set
			{
				HttpContext.Current.Session["__tmpltnm"] = value;
			}
			get
			{
				return (string)HttpContext.Current.Session["__tmpltnm"];
			}
		}


		public static Guid eDocumentTemplateID
		{
			set
			{
				HttpContext.Current.Session["__tmpltid"] = value;
			}
			get
			{
				Guid g = Guid.Empty;
				if (HttpContext.Current.Session["__tmpltid"] != null)
				{
					g = (Guid)HttpContext.Current.Session["__tmpltid"];
				}
				return g;
			}
		}


		public static eDocumentDataSet CategoriesTemplatesDataSet
		{
			set
			{
				HttpContext.Current.Session["__cattempsds"] = value;
			}
			get
			{
				return (eDocumentDataSet)HttpContext.Current.Session["__cattempsds"];
			}
		}


		public static bool IsLoggedIn()
		{
            if (HttpContext.Current.Session == null) return false;

			return (Consumer != null);
        }

        public static bool UseSpecificSortSequence 
        {
            get { return HttpContext.Current.Session[useSpecificSortSequence] != null; }
            set 
            {
                if (value)
                    HttpContext.Current.Session[useSpecificSortSequence] = value;
                else HttpContext.Current.Session.Remove(useSpecificSortSequence);
            }
        }
        private const string useSpecificSortSequence = "useSpecificSortSequence";

        private SessionData(){}
}
}

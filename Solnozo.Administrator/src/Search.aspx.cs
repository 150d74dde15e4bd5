/*
 * Hosts the search page. After the login and search-module checks, it hands one SearchCriteria
 * control to the template result, instance result and description controls. It updates all three
 * on the first request, or whenever a referenceNumber is in the query string, provided the
 * criteria validate. Later refreshes come through SearchCriteria1_Updated.
 */
using System;

using Common.Logging;
using eDocument.Core.Services;
using Solnozo.Administrator.Common;

using ListItem = System.Web.UI.WebControls.ListItem;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
	public class Search : System.Web.UI.Page
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(Search));

		protected SearchCriteria SearchCriteria1;
		protected SearchDescription SearchDescription1;
		protected SearchTemplateResult SearchTemplateResult1;
		protected SearchInstanceResult SearchInstanceResult1;

		protected bool HasSearchModule {
			get {
				return ModulHjelper.HasSearchModule(SessionData.Consumer);
			}
		}

		protected void Page_Load(object sender, EventArgs e) {
			if (!SessionData.IsLoggedIn()) {
				Response.Redirect("~/LogIn.aspx");
			} else if (!HasSearchModule) {
				Response.Redirect("~/NoAccess.aspx?module=rapporter");
			}

			SearchTemplateResult1.SearchCriteria = SearchCriteria1;
			SearchInstanceResult1.SearchCriteria = SearchCriteria1;
			SearchDescription1.SearchCriteria = SearchCriteria1;

			// A referenceNumber in the query string forces a fresh search even on postbacks. In
			// that case InitDates fills in no default dates.
			if (!IsPostBack || !string.IsNullOrEmpty(Request.QueryString["referenceNumber"])) {
				SearchCriteria1.InitDates();
				if (SearchCriteria1.Validate()) {
					SearchTemplateResult1.Update();
					SearchInstanceResult1.Update();
					SearchDescription1.Update();
				}
			}
		}

		protected void SearchCriteria1_Updated(object sender, EventArgs e) {
			SearchTemplateResult1.Update();
			SearchInstanceResult1.Update();
			SearchDescription1.Update();
		}
	}
}

/*
 * Page with no server-side logic; what it shows comes from its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Solnozo.Administrator.Common;

namespace Solnozo.Administrator
{
	/// <summary>
	/// Summary description for NoAccess.
	/// </summary>
	public class NoAccess : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}

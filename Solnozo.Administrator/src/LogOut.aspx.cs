/*
 * Clears the consumer from the session, abandons the session and redirects to the login page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Solnozo.Administrator
{
	/// <summary>
	/// Summary description for LogOut.
	/// </summary>
	public class LogOut : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			SessionData.Consumer = null;
			Session.Abandon();
			Response.Redirect( "~/LogIn.aspx", false );
		}
	}
}

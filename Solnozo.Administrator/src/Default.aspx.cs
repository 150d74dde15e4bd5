using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Solnozo.Administrator
{
	public class _Default : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Passing false skips Response.End, so no ThreadAbortException is raised and the
			// request finishes normally. Every request for this page lands on the login page.
			Response.Redirect("~/LogIn.aspx", false);
		}
	}
}

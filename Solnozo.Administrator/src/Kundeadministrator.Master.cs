/*
 * Master page that shows the logged-in consumer's name and exposes flags the markup can use to
 * show pages for optional modules. The flags and the name lookup depend only on whether
 * SessionData.Consumer is set.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using eDocument.Core;
using eDocument.Core.Services;

namespace Solnozo.Administrator
{
	/// <summary>
	/// Summary description for Kundeadministrator.
	/// </summary>
	public class Kundeadministrator : System.Web.UI.MasterPage
	{
		protected System.Web.UI.WebControls.Label lblConsumerName;
		protected bool HasSearchModule
		{
			// The null check short-circuits, so ModulHjelper is never called without a consumer.
			get { return SessionData.Consumer != null && ModulHjelper.HasSearchModule(SessionData.Consumer); }
		}
		protected bool IsLoggedIn
		{
			get { return SessionData.Consumer != null; }
		}
		protected bool HasDibsModule
		{
			get { return SessionData.Consumer != null && ModulHjelper.HasDibsModule(SessionData.Consumer); }
		}
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.ContentPlaceHolder Main;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{		
			if(IsLoggedIn)
			{
				CoreService coreService = CoreService.Default;
				// The name is read from the core service's consumer context on every load rather
				// than from the session object.
				lblConsumerName.Text = coreService.GetConsumerContext(SessionData.Consumer.ConsumerID).ConsumerContext.Consumer.Name;
			}
		}
	}
}

/*
 * Declares controls for a heading, a message area and a content panel; Page_Load does nothing, so
 * the page adds no server-side loading or login check of its own.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common.Logging;
using eDocument.Consumer;
using eDocument.Consumer.Service;
using Solnozo.Administrator.Common;
using Solnozo.Administrator.Controls;

namespace Solnozo.Administrator
{
	public class DifiSignOnSubscription : System.Web.UI.Page
	{
		protected Panel pnlHeading;
		protected Label lblTemplateName;
		protected Panel pnlMessage;
		protected Label lblMessage;
		protected Panel pnlContent;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}

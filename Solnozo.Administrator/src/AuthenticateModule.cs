using System.Web;
using eDocument.Consumer;

namespace Solnozo.Administrator
{
	/// <remarks>
	/// No need to override the dispose method since none of the resources
	/// used in the Init method need to be disposed.
	/// </remarks>
	public class AuthenticateModule : IHttpModule, System.Web.SessionState.IRequiresSessionState
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public AuthenticateModule()
		{
		}

		/// <param name="context">The HttpApplication that this module belongs to.</param>
		public void Init(HttpApplication context)
		{
		}

		public void Dispose()
		{
		}
	}
}

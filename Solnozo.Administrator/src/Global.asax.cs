/*
 * Application-level event handlers: on start, enables TLS versions for outgoing connections and
 * runs the startup logging steps; on an unhandled error, logs the exception; on shutdown, logs
 * that the application ended. Session and request events have no logic.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using Common.Logging;
using System.Net;

namespace Solnozo.Administrator
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(Global).FullName);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
			// ServicePointManager settings are process-wide, so setting them at start covers every
			// later outgoing web-service call, allowing TLS 1.0, 1.1 and 1.2.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

			// Init runs first, before the configuration check and the logging of properties,
			// assembly versions and the successful start.
			StartupLogger.Init();
			StartupLogger.VerifyConfigurationSettings();
			StartupLogger.LogConfigurationProperties();
			StartupLogger.LogAssemblyVersions();
			StartupLogger.LogSuccessfullStart();
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_PreRequestHandlerExecute(Object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
			if( log.IsErrorEnabled )
			{
				// The last unhandled error of the current request; it can be null, hence the check
				// below.
				Exception exception = System.Web.HttpContext.Current.Error;

				if( exception != null )
				{
					log.Error( "Web application threw the following exception: " + exception.Message, exception);
				}
			}
		}

		protected void Session_End(Object sender, EventArgs e)
		{
		}

		protected void Application_End(Object sender, EventArgs e)
		{
			if( log.IsInfoEnabled ) log.Info("Application ended");
		}
			
		#region Web Form Designer generated code
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}	
}

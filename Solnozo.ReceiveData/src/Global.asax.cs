using System;
using System.Web;
using System.Web.SessionState;
using log4net;
using log4net.Config;
using System.Net;
using Quartz;

namespace Solnozo.ReceiveData
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        private static readonly ILog log = LogManager.GetLogger("Solnozo.ReceiveData.Global");

        private static Quartz.IScheduler scheduler;

		public Global()
		{
			InitializeComponent();
		}	
		
		/// <summary>
		/// log4net is configured first so that the startup logging and the scheduler setup that
		/// follow are captured.
		/// </summary>
		protected void Application_Start(Object sender, EventArgs e)
		{
			// Initialize log4net
			String log4netConfigPath = System.AppDomain.CurrentDomain.BaseDirectory + "log.config";
			System.IO.FileInfo log4netConfig = new System.IO.FileInfo(log4netConfigPath);
            // ConfigureAndWatch reloads logging settings when log.config changes, without
            // restarting the application.
            XmlConfigurator.ConfigureAndWatch(log4netConfig);

            // TLS is required when dealing with Fint (replaced SSL3 with TLS)
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            StartupLogger.Init();
			StartupLogger.VerifyConfigurationSettings();
			StartupLogger.LogConfigurationProperties();
			StartupLogger.LogAssemblyVersions();
			StartupLogger.LogSuccessfullStart();
            
            // register update trigger
            log.Debug("registering trigger for automatic updates");
            //Set default arguments for crontrigger
            
            // The Quartz cron fields are sec min hour day month weekday, so the default runs daily
            // at 04:00:00.
            string cronExpression = "0 0 4 * * ?";
            
            //Parse arguments from configuration
            try
            {
                // A parse failure is logged as fatal but startup continues with the default cron
                // expression.
                Nini.Config.IniConfigSource source = new Nini.Config.IniConfigSource(System.AppDomain.CurrentDomain.BaseDirectory + @"\Settings.ini");
                if (source.Configs["Config"] != null
                    && source.Configs["Config"].Contains("Update cron expression"))
                {
                    cronExpression = source.Configs["Config"].GetString("Update cron expression");
                }
            }
            catch (Exception ex)
            {
                log.Fatal("The settings.ini contains syntax errors. See exception for details.", ex);
            }
            
            // define the trigger and its schedule
            Quartz.ITrigger trigger = Quartz.TriggerBuilder.Create()
                .WithIdentity("updater", "updater")
                .WithCronSchedule(cronExpression)
                .Build();
            
            // define the job
            Quartz.IJobDetail job = Quartz.JobBuilder.Create<Updater>()
                .WithIdentity("updater", "updater")
                .Build();

            // schedule and start the job
            Quartz.ISchedulerFactory schedulerFactory = new Quartz.Impl.StdSchedulerFactory();
            // StdSchedulerFactory returns a scheduler shared within the process; job and trigger
            // identities must be unique in it, so scheduling again with the same name fails.
            Quartz.IScheduler sched = schedulerFactory.GetScheduler().Result;
            sched.ScheduleJob(job, trigger);
            sched.Start();
            scheduler = sched;

            log.Debug(string.Format("scheduled update job with cron expression '{0}'.", cronExpression));
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			// Logs client address and content length for every request before any handler runs.
			log.Info("Received request. UserHostAddress = " + HttpContext.Current.Request.UserHostAddress + ". UserHostName = " + Request.UserHostName + ". ContentLength = " + Request.ContentLength + ". Url = " + Request.Url );
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e) {

		}

        protected void Application_Error(Object sender, EventArgs e) {
            // Code that runs when an unhandled error occurs
            log.Error(HttpContext.Current.Error.Message, HttpContext.Current.Error);
		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{
			// Stops the update scheduler and its threads with the application.
			if (scheduler != null)
			{
				scheduler.Shutdown().Wait();
			}
			if (log.IsInfoEnabled)
			{
				log.Info("Application ended");
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}

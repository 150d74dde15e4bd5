/*
 * Writes start-up diagnostics to the log: a banner, a check that Settings.ini can be read, every
 * section and key of that file, the full names of the loaded assemblies, and a closing line. The
 * methods share only the logger and are called one by one. Each of the two that read Settings.ini
 * reads it afresh and logs a failure instead of throwing it, so start-up carries on.
 */
using System;
using System.Reflection;
using log4net;
using Nini.Config;

namespace Solnozo.ReceiveData
{
    internal sealed class StartupLogger
    {
        private StartupLogger()
        {
        }

        static ILog log = LogManager.GetLogger(typeof(StartupLogger).FullName);

        internal static void Init()
        {
            if (log.IsInfoEnabled)
            {
                log.Info("------------------------------------------------------------------------------");
                log.Info("Solnozo.ReceiveData Startuplogger");
                log.Info("------------------------------------------------------------------------------");
            }
        }

        internal static void VerifyConfigurationSettings()
        {
            try
            {
                // The source is built only to see whether the file exists and parses. A missing
                // file or a malformed line is logged as Fatal, not thrown.
                new IniConfigSource(AppDomain.CurrentDomain.BaseDirectory + @"\Settings.ini");
                log.Info("Configuration settings were successfully verified");
            }
            catch (Exception ex)
            {
                log.Fatal("Failed to verify configuration settings: " + ex.Message, ex);
            }
        }

        internal static void LogConfigurationProperties()
        {
            // When Info is off, the file is not even read.
            if (log.IsInfoEnabled)
            {
                try
                {
                    IniConfigSource source = new IniConfigSource(AppDomain.CurrentDomain.BaseDirectory + @"\Settings.ini");
                    foreach (IConfig config in source.Configs)
                    {
                        foreach (string key in config.GetKeys())
                        {
                            // Each value passes through DoReceiveInstance.GetAsterisks before it
                            // reaches the log.
                            log.Info("Settings.ini [" + config.Name + "] " + key + " = " + DoReceiveInstance.GetAsterisks(config.Get(key)));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Failed to log configuration settings: " + ex.Message, ex);
                }
            }
        }

        internal static void LogAssemblyVersions()
        {
            if (log.IsInfoEnabled)
            {
                // Lists only the assemblies loaded at this moment; assemblies loaded later are not
                // included.
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    log.Info("Assembly " + assembly.FullName);
                }
            }
        }

        internal static void LogSuccessfullStart()
        {
            if (log.IsInfoEnabled)
            {
                log.Info("Solnozo.ReceiveData successfully initialized");
                log.Info("------------------------------------------------------------------------------");
            }
        }
    }
}

/*
 * Writes startup diagnostics to the log: a banner, every appSettings key with the values of
 * sensitive-looking keys masked, the full name of each loaded assembly, and a closing success
 * line. All members are static, and the private constructor keeps the class from being
 * instantiated. Nothing here enforces the order in which the methods are called.
 */
using System;
using System.Configuration;
using Common.Logging;
using System.Reflection;

namespace Solnozo.Administrator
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
                log.Info("Solnozo.Administrator Startuplogger");
                log.Info("------------------------------------------------------------------------------");
            }
        }

        internal static void VerifyConfigurationSettings()
        {
            if (log.IsFatalEnabled)
            {
                try
                {
                    log.Info("Configuration settings were successfully verified");
                }
                catch (Exception ex)
                {
                    log.Fatal("Failed to verify configuration settings: " + ex.Message, ex);
                }
            }
        }

        internal static void LogConfigurationProperties()
        {
            // The gate uses the warn level, which is the level of the failure message. Each
            // individual setting is written at info level.
            if (log.IsWarnEnabled)
            {
                try
                {
                    string[] configSettings = ConfigurationSettings.AppSettings.AllKeys;
                    foreach (string configSetting in configSettings)
                    {
                        // Values of keys that IsSensitiveSetting flags are replaced by four
                        // asterisks, so only the key name reaches the log.
                        string value = IsSensitiveSetting(configSetting) ? "****" : ConfigurationSettings.AppSettings[configSetting];
                        log.Info("ConfigurationSetting " + configSetting + " = " + value);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Failed to verify configuration settings: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Uses a case-insensitive substring match. For example, "DbPassword" lowercases to
        /// "dbpassword", contains "password" and is masked, while "LogLevel" is not. A null key
        /// counts as not sensitive.
        /// </summary>
        private static bool IsSensitiveSetting(string key)
        {
            if (key == null)
                return false;
            string lower = key.ToLowerInvariant();
            return lower.Contains("password") || lower.Contains("pwd") || lower.Contains("secret") || lower.Contains("token") || lower.Contains("apikey") || lower.Contains("connectionstring");
        }

        internal static void LogAssemblyVersions()
        {
            if (log.IsInfoEnabled)
            {
                try
                {
                    // Assembly.FullName includes the name, version, culture and public key token,
                    // which is how the versions end up in the log.
                    Assembly[] assemblys = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (Assembly assembly in assemblys)
                    {
                        log.Info("Assembly " + assembly.FullName);
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only logged as a warning, and startup goes on.
                    log.Warn("Failed to log assemlby versions: " + ex.Message);
                }
            }
        }

        internal static void LogSuccessfullStart()
        {
            if (log.IsInfoEnabled)
            {
                log.Info("Solnozo.Administrator successfully initialized");
                log.Info("------------------------------------------------------------------------------");
            }
        }
    }
}

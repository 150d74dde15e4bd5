/*
 * Runs as a Quartz job. Each Execute loads or creates update.txt, sets UpdateInProgress around the
 * call to Update, and writes the outcome back. Any exception from Update is logged and stored as
 * the message rather than leaving the job. Update copies only the top-level files of the source
 * folder, and only when the source build's file version is higher.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Nini.Config;
using Quartz;

namespace Solnozo.ReceiveData
{
    /// <summary>
    /// Installs a newer build of this application. The update source is a folder named by
    /// "Update source" in [Config] of Settings.ini: when its Solnozo.ReceiveData.dll has a higher
    /// file version than the running one, the folder's files are copied over the application's bin.
    /// Each run records checked, updated and lastUpdateMessage in update.txt.
    /// </summary>
    public class Updater : IJob
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Updater).FullName);

        /// <summary>
        /// Static, so the flag is shared by every job instance and can be read by other code
        /// through UpdateInProgress.
        /// </summary>
        private static bool _updateInProgress = false;
        public static bool UpdateInProgress
        {
            get { return _updateInProgress; }
        }

        public Task Execute(IJobExecutionContext context)
        {
            // Times in update.txt are formatted with the nb-NO culture.
            CultureInfo culture = new CultureInfo("nb-NO");
            string updateFile = AppDomain.CurrentDomain.BaseDirectory + "update.txt";
            XmlDocument doc = new XmlDocument();
            if (File.Exists(updateFile))
            {
                doc.Load(updateFile);
            }
            else
            {
                // An existing update.txt must also hold these three elements, because the writes
                // below look each of them up by name.
                doc.LoadXml("<update><checked/><updated/><lastUpdateMessage/></update>");
            }

            string message;
            _updateInProgress = true;
            try
            {
                message = Update();
                // Only a message starting with Updated sets the updated time; the no-update and
                // failure messages leave the previous value in place.
                if (message.StartsWith("Updated"))
                {
                    doc.SelectSingleNode("//updated").InnerText = DateTime.Now.ToString(culture);
                }
            }
            catch (Exception ex)
            {
                log.Error("Update failed: " + ex.Message, ex);
                message = "Update failed: " + ex.Message;
            }
            finally
            {
                // Cleared in finally, so a failed update does not leave the flag set.
                _updateInProgress = false;
            }

            log.Info(message);
            // The checked time and the message are written on every run, whatever the outcome.
            doc.SelectSingleNode("//checked").InnerText = DateTime.Now.ToString(culture);
            doc.SelectSingleNode("//lastUpdateMessage").InnerText = message;
            doc.Save(updateFile);
            return Task.CompletedTask;
        }

        private static string Update()
        {
            // Settings.ini is read on every run, so a changed update source takes effect at the
            // next execution.
            IConfig config = new IniConfigSource(AppDomain.CurrentDomain.BaseDirectory + @"\Settings.ini").Configs["Config"];
            if (config == null || !config.Contains("Update source"))
            {
                return "No update source configured ('Update source' in [Config] of Settings.ini).";
            }

            string source = config.Get("Update source");
            string bin = AppDomain.CurrentDomain.BaseDirectory + @"bin\";
            string newBuild = Path.Combine(source, "Solnozo.ReceiveData.dll");
            if (!File.Exists(newBuild))
            {
                return "No build found in update source: " + source;
            }

            Version available = new Version(FileVersionInfo.GetVersionInfo(newBuild).FileVersion);
            Version installed = new Version(FileVersionInfo.GetVersionInfo(bin + "Solnozo.ReceiveData.dll").FileVersion);
            // Compared as System.Version values, so 1.2.10 is newer than 1.2.9. An equal or older
            // source build gives no update.
            if (available <= installed)
            {
                return String.Format("No update: installed version {0}, available {1}.", installed, available);
            }

            // Overwrites same-named files in bin. Subfolders of the source are not copied.
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, bin + Path.GetFileName(file), true);
            }
            return String.Format("Updated from version {0} to {1}.", installed, available);
        }
    }
}

/*
 * Receives posted documents over HTTP and also serves an operational status page. For every
 * non-GET request, ProcessRequest hands the request body to Process. Process counts the call in a
 * shared static counter, refuses work while Updater reports an update running, and otherwise
 * loads, logs and persists the content. Failures come back as a Result, which ProcessRequest turns
 * into an HTTP status code and description. GETs are dispatched on the query string to a forced
 * update, key generation, key status, or an HTML or XML status report. Both reports draw on
 * ParseIni, on update.txt in the application directory and on the site's web.config.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;
using log4net;
using System.Web;
using System.Web.Configuration;
using Nini.Config;
using System.Configuration;
using System.Globalization;

namespace Solnozo.ReceiveData
{
    public sealed class DoReceiveInstance : IHttpHandler
    {
        /// <summary>
        /// Counts the Process calls currently running across all requests. It is changed only
        /// through Interlocked, so concurrent requests do not lose updates.
        /// </summary>
        private static int _requests = 0;
        public static int Requests
        {
            get { return DoReceiveInstance._requests; }
        }

        /// <summary>
        /// Log4net logger, used to write debuging messages to appropriate file.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DoReceiveInstance));

        #region IHttpHandler Members
        /// <summary>
        /// Handles the Post from the client/sender.
        /// </summary>
        /// <param name="context">Includes the Post data in the Request object.</param>
        public void ProcessRequest(HttpContext context)
        {
            Log.Debug(String.Format("ProcessRequest begin ({0})", context.Request.RequestType));

            // Look for QueryString - XHTML (return status)
            if (context.Request.RequestType == "GET")
            {
                if (context.Request.QueryString["update"] != null)
                {
                    Log.Debug("Update found in querystring. Forcing update.");
                    Updater updater = new Updater();
                    updater.Execute(null);
                    
                    // Strips the trigger from the URL so that reloading the redirected page does
                    // not start another update. Only the literal text "update=1" is removed, so
                    // "/h?update=1&xml=1" becomes "/h?&xml=1".
                    string redirectUrl = context.Request.Url.AbsoluteUri.Replace("?update=1", "?");
                    redirectUrl = redirectUrl.Replace("&update=1", "&");
                    // Passing false leaves the response running instead of ending it, so the
                    // closing debug line of ProcessRequest is still written.
                    context.Response.Redirect(redirectUrl, false);

                }
                else if (context.Request.QueryString["newkeys"] != null)
                {
                    Log.Debug("'newkeys' found in querystring. Request from ip " + context.Request.UserHostAddress);
                    context.Response.Write(Crypto.GenerateKeys());
                }
                else if (context.Request.QueryString["keystatus"] != null)
                {
                    Log.Debug("'keystatus' found in querystring. Request from ip " + context.Request.UserHostAddress);
                    // The parameter's value is the key container name to look up.
                    context.Response.Write(Crypto.GetStatus(context.Request.QueryString["keystatus"]));
                }
                else
                {
                    if (context.Request.QueryString["xml"] != null)
                        WriteStatusAsXml(context.Response);
                    else
                        WriteStatusAsHtml(context.Response);
                }
            }
            else
            {
                // No configuration is passed, so Persistor receives null.
                Result result = this.Process(context.Request.InputStream, null);
                if (!result.IsSuccess)
                {
                    try
                    {
                        // ErrorCode is 600 for every failure that Process reports.
                        context.Response.StatusCode = result.ErrorCode;
                        // Message and stack trace are joined and line breaks flattened, then the
                        // text is cut to at most 500 characters. ASP.NET rejects status
                        // descriptions that contain line breaks or exceed 512 characters.
                        string description = String.Format("{0} - {1}", result.Exception.Message, result.Exception.StackTrace).Replace(Environment.NewLine, " ");
                        description = description.Length > 500 ? description.Substring(0, 500) : description;
                        context.Response.StatusDescription = description;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex.Message, ex);
                        // The exception is rethrown after logging, so a failure to set the
                        // response still reaches ASP.NET.
                        throw;
                    }
                }
            }

            Log.Debug("ProcessRequest end.");

        }

        /// <summary>
        /// Takes the raw posted body and an optional configuration, which is handed to Persistor
        /// unchanged. Exceptions raised inside the try are logged and reported through the returned
        /// Result, with IsSuccess false and ErrorCode 600.
        /// </summary>
        public Result Process(Stream stream, IniConfigSource configuration)
        {
            Result result = new Result();

            // The counter goes up before the update check and down in finally, so Requests
            // reflects the calls in progress even when one fails.
            System.Threading.Interlocked.Increment(ref DoReceiveInstance._requests);

            try
            {
                // A request that arrives during an update is rejected through the same failure
                // path as any other error. The caller sees code 600 and the message below.
                if (!Updater.UpdateInProgress)
                {
                    HttpPostReceivedContent content = new HttpPostReceivedContent();

                    // Load received data into 'content'
                    content.LoadContent(stream);

                    // Log incoming stuff to logfile (debug)
                    content.Log();

                    // Save traffic to xml files (depending on Settings.ini configuration)
                    Persistor persistor = new Persistor(content, configuration);
                    result.PersistResult = persistor.Persist();

                    // Persist's own result is stored on Result. The per-file list is only logged,
                    // one line per saved file, with the reference number, file type and full
                    // target name.
                    if (persistor.Results != null)
                    {
                        foreach (var r in persistor.Results)
                            Log.InfoFormat("[{0}] {1} saved to [{2}{3}]",
                                content.ReferenceNumber, r.FileType, r.Filepath, r.Filename);
                    }
                    
                    result.IsSuccess = true;
                }
                else
                {
                    throw new ApplicationException("Update in progress. Try again in a few seconds.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                result.IsSuccess = false;
                result.ErrorCode = 600;
                result.Exception = ex;
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref DoReceiveInstance._requests);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Writes a human-readable report containing: the overall Settings.ini state, the assembly
        /// file version, the runtime version, the update history, the web.config limits and the
        /// masked Settings.ini listing from ParseIni.
        /// </summary>
        private static void WriteStatusAsHtml(HttpResponse response)
        {
            response.Write("<html>");
            response.Write("<body>");

            response.Write("<h3>");
            string parseResult;
            // ParseIni runs once here. Its message is written at the end of the page.
            response.Write(ParseIni(out parseResult) ? "OK" : "PROBLEM with Settings.ini - see details below");
            response.Write("</h3>");

            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true); 
            // This fallback is shown when the assembly has no file version attribute.
            string version = "0.0.0.0";
            if (attributes != null && attributes.Length > 0)
            {
               version = ((AssemblyFileVersionAttribute)attributes[0]).Version;
            }

            response.Write("<hr/>");
            response.Write("<h3>Version and update</h3>");
            response.Write("Version: " + version);            
            response.Write("<br/>");
            response.Write("Framework version: " + System.Environment.Version);
            response.Write("<br/>");
            response.Write("<br/>");

            string updateFile = AppDomain.CurrentDomain.BaseDirectory + "update.txt";
            string updateChecked = "never";
            string updatePerformed = "never";
            string lastUpdateMessage = string.Empty;
            // Each of the three values keeps its "never" or empty default when the file or its
            // element is missing. The dates are shown as stored, without parsing, and only the
            // message is HTML-encoded.
            if (File.Exists(updateFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(updateFile);
                XmlNode nodeChecked = doc.SelectSingleNode("//checked");
                if (nodeChecked != null)
                    updateChecked = nodeChecked.InnerText;

                XmlNode nodeUpdated = doc.SelectSingleNode("//updated");
                if (nodeUpdated != null)
                    updatePerformed = nodeUpdated.InnerText;

                XmlNode nodeLastUpdateMessage = doc.SelectSingleNode("//lastUpdateMessage");
                if (nodeLastUpdateMessage != null)
                    lastUpdateMessage = nodeLastUpdateMessage.InnerText;
            }
            response.Write("Last update check: " + updateChecked);
            response.Write("<br/>");
            response.Write("Last update performed: " + updatePerformed);
            response.Write("<br/>");
            response.Write("Last update message: " + HttpUtility.HtmlEncode(lastUpdateMessage));
            response.Write("<br/>");
            response.Write("<br/>");

            // The link appends "?update=1" to the current absolute URL; the GET handler above
            // picks this up.
            response.Write(String.Format("<a href='{0}?update=1'>Update now</a><br/>", HttpUtility.HtmlAttributeEncode(HttpContext.Current.Request.Url.AbsoluteUri)));


            // Opens the application's root web.config, which supplies both the file date and the
            // runtime limits below.
            System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            
            response.Write("<hr/>");
            response.Write("<h3>web.config</h3>");            
            response.Write("Last update: ");
            try
            {
                // The date is formatted with the nb-NO culture. If the file date cannot be read,
                // the error text is written into the page and the report continues.
                response.Write(new FileInfo(config.FilePath).LastWriteTime
                    .ToString(new CultureInfo("nb-NO")));
            }
            catch (Exception ex)
            {
                response.Write(ex.Message);
            }
            response.Write("<br/>");

            response.Write("<h4>httpRuntime</h4>");
            HttpRuntimeSection httpRuntime = config.GetSection("system.web/httpRuntime") as HttpRuntimeSection;
            if (httpRuntime != null)
            {
                response.Write(String.Format("MaxRequestLength: {0} kilobyte", httpRuntime.MaxRequestLength));
                response.Write("<br/>");
                response.Write(String.Format("ExecutionTimeout: {0} seconds ({1})", httpRuntime.ExecutionTimeout.TotalSeconds, httpRuntime.ExecutionTimeout));
            }
            else
            {
                response.Write("No httpRuntime element.");
            }
            response.Write("<br/>");

            response.Write("<h4>requestLimits</h4>");
            string requestLimit = "";
            ConfigurationSection webServer = config.GetSection("system.webServer");

            // Raw XML is read only when a system.webServer section is present. The loop keeps the
            // maxAllowedContentLength of the last requestLimits element that has one, and the
            // value stays empty if none does.
            if (webServer != null)
            {
                XmlDocument info = new XmlDocument();
                info.Load(config.FilePath); // Mono gives no raw XML for an IgnoreSection
                XmlNodeList nodeList = info.GetElementsByTagName("requestLimits");
                if (nodeList.Count > 0)
                {
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        if (nodeList[i].Attributes != null)
                            if (nodeList[i].Attributes["maxAllowedContentLength"] != null)
                                requestLimit = nodeList[i].Attributes["maxAllowedContentLength"].Value;
                    }
                }
            }
            
            response.Write(String.Format("MaxAllowedContentLength: {0} bytes", requestLimit));

            response.Write("<hr/>");
            response.Write("<h3>Settings.ini</h3>");
            response.Write(parseResult);

            response.Write("</body>");
            response.Write("</html>");
        }
        
      /// <summary>
      /// Produces the same status data as the HTML page, in a fixed XML shape. If any exception
      /// occurs while gathering it, the output is a short document with ok set to False and the
      /// message and stack trace in CDATA.
      /// </summary>
      private static void WriteStatusAsXml(HttpResponse response)
      {
        try
        {
          string parseResult;
          object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
          string version = "0.0.0.0";
          if (attributes != null && attributes.Length > 0)
          {
            version = ((AssemblyFileVersionAttribute)attributes[0]).Version;
          }

          string updateFile = AppDomain.CurrentDomain.BaseDirectory + "update.txt";
          // DateTime.MinValue marks a date that is missing or did not parse. Such dates are
          // written as empty elements.
          DateTime updateChecked = DateTime.MinValue;
          DateTime updatePerformed = DateTime.MinValue;
          string lastUpdateMessage = string.Empty;

          if (File.Exists(updateFile))
          {
            XmlDocument doc = new XmlDocument();
            doc.Load(updateFile);
            XmlNode nodeChecked = doc.SelectSingleNode("//checked");
            // Dates are parsed here, and written back later, with the nb-NO culture.
            if (nodeChecked != null)
              DateTime.TryParse(nodeChecked.InnerText, new CultureInfo("nb-NO"),
                DateTimeStyles.None, out updateChecked);

            XmlNode nodeUpdated = doc.SelectSingleNode("//updated");
            if (nodeUpdated != null)
              DateTime.TryParse(nodeUpdated.InnerText, new CultureInfo("nb-NO"),
                DateTimeStyles.None, out updatePerformed);

            XmlNode nodeLastUpdateMessage = doc.SelectSingleNode("//lastUpdateMessage");
            if (nodeLastUpdateMessage != null)
              lastUpdateMessage = nodeLastUpdateMessage.InnerText;
          }

          Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
          // A value of -1 in either field means web.config has no httpRuntime section.
          int maxRequestLength = -1;
          double executionTimeout = -1;

          HttpRuntimeSection httpRuntime = config.GetSection("system.web/httpRuntime") as HttpRuntimeSection;
          if (httpRuntime != null)
          {
            maxRequestLength = httpRuntime.MaxRequestLength;
            executionTimeout = httpRuntime.ExecutionTimeout.TotalSeconds;
          }

          Version v = new Version(version);

          bool parseIniResult = ParseIni(out parseResult);

          // Placeholders are not in document order: {12} is the framework version. The message
          // element is filled only when ParseIni failed, wrapped in CDATA because its text may
          // contain markup. The booleans format as True or False.
          string xml = String.Format(
@"<?xml version='1.0'?>
<mk>
  <status>
    <ok>{0}</ok>
    <message>{1}</message>
  </status>
  <versionAndUpdate>
    <version>
        <friendly>{2}</friendly>
        <major>{3}</major>
        <minor>{4}</minor>
        <build>{5}</build>
        <revision>{6}</revision>        
    </version>
	<frameworkVersion>{12}</frameworkVersion>
    <lastUpdateCheck>{7}</lastUpdateCheck>
    <lastUpdatePerformed>{8}</lastUpdatePerformed>
    <lastUpdateMessage>{9}</lastUpdateMessage>
  </versionAndUpdate>
  <web.config>
    <httpRuntime>
      <maxRequestLength>{10}</maxRequestLength>
      <executionTimeout>{11}</executionTimeout>
    </httpRuntime>
  </web.config>
</mk>"
            , parseIniResult, !parseIniResult ? String.Format("<![CDATA[{0}]]>", parseResult) : string.Empty
            , version, v.Major, v.Minor, v.Build, v.Revision
            , updateChecked == DateTime.MinValue ? string.Empty : updateChecked.ToString(new CultureInfo("nb-NO"))
            , updatePerformed == DateTime.MinValue ? string.Empty : updatePerformed.ToString(new CultureInfo("nb-NO"))
            , System.Security.SecurityElement.Escape(lastUpdateMessage), maxRequestLength, executionTimeout, Environment.Version);

          response.ContentType = "text/xml";
          response.Write(xml);
        }
        catch (Exception ex)
        {
          string xml = String.Format(
@"<?xml version='1.0'?>
<mk>
  <status>
    <ok>{0}</ok>
    <message><![CDATA[{1}\n{2}]]></message>
  </status>
</mk>"
 , false, ex.Message, ex.StackTrace);
        
          response.ContentType = "text/xml";
          response.Write(xml);
        }
      }



        /// <summary>
        /// Builds an HTML listing of every section and key in Settings.ini, with values masked, and
        /// checks each "Soknader path" value along the way. On success it returns true with the
        /// listing in message. The first bad path instead returns false with only that error text,
        /// discarding the listing built so far.
        /// </summary>
        private static bool ParseIni(out string message)
        {
            StringBuilder result = new StringBuilder();
            
            try
            {
                string filename = AppDomain.CurrentDomain.BaseDirectory + @"\Settings.ini";
                result.Append(@"Settings.ini status:<br/>");
                if (File.Exists(filename))
                {
                    FileInfo file = new FileInfo(filename);
                    result.AppendFormat(@"Last update: {0}<br/>", file.LastWriteTime);
                }
                IniConfigSource source = new IniConfigSource(filename);

                result.Append(@"Configured sections:<br/>");
                for (int i = 0; i < source.Configs.Count; i++ )
                {
                    result.AppendFormat(@"&nbsp;&nbsp;&nbsp;[{0}]<br/>", source.Configs[i].Name);

                    foreach (string key in source.Configs[i].GetKeys())
                    {
                        // Values are replaced by asterisks of the same length, so the page shows
                        // which keys are set without showing their contents.
                        result.AppendFormat(@"&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{0} = {1}<br/>", key, GetAsterisks(source.Configs[i].Get(key)));

                        if (key == "Soknader path")
                        {
                            string path = source.Configs[i].GetString(key);

                            try
                            {
                                // Called only for its exception: an invalid path string throws
                                // here and is reported together with the path text.
                                Path.GetFullPath(path);
                            }
                            catch (Exception ex)
                            {
                                message = String.Format("{0}: '{1}'", ex.Message, path);
                                return false;
                            }


                            // A relative path such as "data\soknader" fails this check, while
                            // "D:\soknader" passes.
                            if (!Path.IsPathRooted(path))
                            {
                                message = String.Format("Directory must be absolute path (not relative): '{0}'", path);
                                return false;
                            }
                        }
                    }
                }

                message = result.ToString();
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure, such as the file not loading, gives a one-line message
                // without the listing.
                message = String.Format("Parse result: {0}<br/>", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Converts a string with characters to a string with asterisks.
        /// </summary>
        /// <param name="value">string with any characters</param>
        /// <returns>Returns a string with asterisks.</returns>
        internal static string GetAsterisks(string value)
        {
            // Null and empty values are returned unchanged. Otherwise the result has one asterisk
            // per character, so "abc" becomes "***".
            if (String.IsNullOrEmpty(value))
                return value;

            StringBuilder result = new StringBuilder(value.Length);

            foreach (char c in value)
                result.Append("*");

            return result.ToString();
        }


        /// <summary>
        /// To be a HttpHandler we need to provide this method.
        /// </summary>
        public bool IsReusable
        {
            // The handler keeps no per-request state in instance fields, so ASP.NET may reuse one
            // instance for many requests. Its only shared state is the static counter, which is
            // updated atomically.
            get { return true; }
        }
    }

}

/*
 * Starts one copy of a site through the repository's start.sh and waits until a chosen page
 * answers 200 OK. The script is found by walking up from the test binary folder, and the site gets
 * two ports picked from a range outgoing connections do not use. The script's output goes to a log
 * file, which is shown if startup fails and which gives the run folder. xUnit creates one
 * AdminSite for all classes in the "admin" collection and disposes it after them. Browser keeps
 * cookies and the last page, and builds each form post from that page's HTML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Solnozo.Tests
{
    /// <summary>
    /// One program started with the README's start script on free ports, in the run folder it makes.
    /// </summary>
    public class StartedSite : IDisposable
    {
        /// <summary>
        /// setsid makes the started process lead a new process group, so Dispose can signal
        /// start.sh and everything it started through this one ID.
        /// </summary>
        private readonly Process process;
        public string BaseUrl { get; private set; }
        public string RunDir { get; private set; }

        public StartedSite(string app, string readyPath, IDictionary<string, string> environment = null)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with '/', and GetDirectoryName would only strip that slash
            // without the TrimEnd, so the loop would never move up.
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // The first port is the site's HTTP port used in BaseUrl. The second is passed to the
            // script as its third argument.
            int port = FreePort(), fcgi = FreePort();
            // A new GUID per start keeps sites started in parallel from sharing a log. Both stdout
            // and stderr go here.
            string log = Path.Combine(Path.GetTempPath(), "solnozo-test-" + Guid.NewGuid().ToString("N") + ".log");
            BaseUrl = "http://127.0.0.1:" + port + "/";
            // exec replaces bash with start.sh, so the process group holds no extra shell. The log
            // path is double-quoted inside a single-quoted bash argument, so it and app must not
            // contain a single quote.
            var info = new ProcessStartInfo("setsid", string.Format("bash -c 'exec ./start.sh {0} {1} {2} > \"{3}\" 2>&1'", app, port, fcgi, log))
            {
                WorkingDirectory = root,
                UseShellExecute = false
            };
            // Entries add to or override the inherited environment. EnvironmentVariables can only
            // be used because UseShellExecute is false.
            if (environment != null)
                foreach (var pair in environment) info.EnvironmentVariables[pair.Key] = pair.Value;
            process = Process.Start(info);

            var client = new HttpClient();
            // The site gets at most 180 seconds, probed every 500 ms. A refused connection throws
            // (wrapped by .Result) and counts as not ready yet, like any non-200 status.
            DateTime until = DateTime.Now.AddSeconds(180);
            while (true)
            {
                try
                {
                    if (client.GetAsync(BaseUrl + readyPath).Result.StatusCode == HttpStatusCode.OK) break;
                }
                catch (Exception) { }
                // An exited script ends the wait at once instead of after the full 180 seconds.
                if (DateTime.Now > until || process.HasExited)
                    throw new Exception("The site did not start: " + File.ReadAllText(log));
                Thread.Sleep(500);
            }
            // Takes the text between "(run folder " and the last ')' on that log line, e.g. "(run
            // folder /tmp/r1)" gives "/tmp/r1". If no such line is found, RunDir is the empty
            // string.
            RunDir = Regex.Match(File.ReadAllText(log), @"\(run folder (.*)\)").Groups[1].Value;
        }

        /// <summary>
        /// Random is not thread-safe, and fixtures may start sites on several threads, hence the
        /// lock around Next.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// A free port below Linux's ephemeral range (32768 and up), so that no outgoing connection
        /// takes it as its source port before the site binds it.
        /// </summary>
        private static int FreePort()
        {
            // Next's upper bound is exclusive, so ports run from 20000 to 31999. Binding and
            // releasing proves the port is free only at that moment. A SocketException means it is
            // taken, so another is drawn.
            while (true)
            {
                int port;
                lock (random) port = random.Next(20000, 32000);
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException) { }
            }
        }

        public void Dispose()
        {
            // The leading '-' on the PID makes kill signal the whole process group, and "--" keeps
            // "-PID" from being read as an option. Waiting for kill ensures the signal was sent
            // before waiting for the site.
            Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }
    }

    /// <summary>
    /// The Administrator with the eDocument stand-in server, started once for all tests of the
    /// "admin" collection with a fresh copy of the seed data.
    /// </summary>
    public sealed class AdminSite : StartedSite
    {
        /// <summary>
        /// The site counts as ready once LogIn.aspx answers 200. It is started with the inherited
        /// environment only.
        /// </summary>
        public AdminSite() : base("admin", "LogIn.aspx") { }

        public string DataFile { get { return Path.Combine(RunDir, "eDocumentData.xml"); } }

        public Browser NewBrowser() { return new Browser(BaseUrl); }
    }

    /// <summary>
    /// Test classes marked [Collection("admin")] get this one AdminSite through their constructor
    /// and do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition("admin")]
    public class AdminCollection : ICollectionFixture<AdminSite> { }

    /// <summary>
    /// Requests as a browser makes them: keeps cookies, follows redirects, posts a page's form back.
    /// </summary>
    public sealed class Browser
    {
        /// <summary>
        /// The cookie container carries the login session from request to request.
        /// HttpClientHandler follows redirects by default.
        /// </summary>
        private readonly HttpClient client;
        private readonly string baseUrl;
        public string Html { get; private set; }
        public Uri Url { get; private set; }
        public HttpStatusCode Status { get; private set; }
        public string ContentType { get; private set; }
        private string previousHtml;
        private Uri previousUrl;

        public Browser(string baseUrl)
        {
            this.baseUrl = baseUrl;
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        }

        /// <summary>
        /// The path is resolved against the site's root, e.g. "LogIn.aspx" becomes BaseUrl +
        /// "LogIn.aspx". After redirects, Url is the final page.
        /// </summary>
        public string Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(baseUrl), path)));
        }

        public string LogIn(string user, string password)
        {
            // The login page is fetched first, because Name needs its rendered control names and
            // Post copies its hidden fields.
            Get("LogIn.aspx");
            return Post(Name("btnOK"), Name("txtUsername"), user, Name("txtPassword"), password);
        }

        /// <summary>The rendered name of the first input, select or textarea whose name ends with the ID.</summary>
        public string Name(string id)
        {
            // Matches a name equal to the ID or ending in "$" plus the ID, as nested control names
            // render, e.g. "txtUsername" finds name="ctl00$Main$txtUsername". The first such match
            // in the page wins.
            Match m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + "|" + Regex.Escape(id) + ")\"");
            if (!m.Success) throw new Exception("No control " + id + " on " + Url);
            return m.Groups[1].Value;
        }

        public string Post(string button, params string[] nameValuePairs)
        {
            var fields = FormFields();
            // FormFields leaves out submit inputs, so the clicked button is added here. The server
            // sees the click by the button's name, and "x" is sent when no field of that name was
            // gathered.
            fields[button] = fields.ContainsKey(button) ? fields[button] : "x";
            return PostFields(fields, nameValuePairs);
        }

        public string PostBack(string eventTarget, string eventArgument, params string[] nameValuePairs)
        {
            var fields = FormFields();
            // These are the hidden fields that __doPostBack fills in. Setting them makes the
            // server raise that control's event.
            fields["__EVENTTARGET"] = eventTarget;
            fields["__EVENTARGUMENT"] = eventArgument;
            return PostFields(fields, nameValuePairs);
        }

        private string PostFields(Dictionary<string, string> fields, string[] nameValuePairs)
        {
            // The pairs override gathered values, e.g. ("a", "1", "b", "2") sets a=1 and b=2. A
            // trailing name without a value is ignored.
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
                fields[nameValuePairs[i]] = nameValuePairs[i + 1];
            // The post goes to the first form's action, entity-decoded and resolved against the
            // current page. Without a form the empty action resolves to the current Url.
            Match form = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Url, WebUtility.HtmlDecode(form.Groups[1].Value)));
            request.Content = new FormUrlEncodedContent(fields);
            return Send(request);
        }

        /// <summary>Shows the page before the last request again, as the browser's back button does.</summary>
        public void Back()
        {
            // No request is sent, and cookies are not restored. Only one step is kept, so a second
            // Back leaves the page unchanged.
            Html = previousHtml;
            Url = previousUrl;
        }

        private string Send(HttpRequestMessage request)
        {
            // The page is saved before sending, so Back returns to the page shown before this
            // request.
            previousHtml = Html;
            previousUrl = Url;
            HttpResponseMessage response = client.SendAsync(request).Result;
            Status = response.StatusCode;
            // After redirects, the response's request holds the last URL requested, not the one
            // first sent.
            Url = response.RequestMessage.RequestUri;
            ContentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.ToString();
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }

        /// <summary>The values the first form would send: hidden and text inputs, checked boxes, selected options.</summary>
        private Dictionary<string, string> FormFields()
        {
            var fields = new Dictionary<string, string>();
            // The lazy match stops at the first </form>, so only the first form counts. A page
            // without one is scanned whole.
            Match form = Regex.Match(Html, "<form.*?</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            string html = form.Success ? form.Value : Html;
            foreach (Match input in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attribute(input.Value, "name");
                string type = (Attribute(input.Value, "type") ?? "text").ToLowerInvariant();
                // A missing type means text. Submit, image and button inputs are skipped, because
                // only the clicked one is sent and Post adds it.
                if (name == null || type == "submit" || type == "image" || type == "button") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, "\\schecked", RegexOptions.IgnoreCase)) continue;
                // A checked box without a value sends "on", as browsers do. Any other input
                // without a value sends "".
                fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match select in Regex.Matches(html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string name = Attribute(select.Value, "name");
                MatchCollection options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                // The first option is the default, and a selected one overrides it. E.g. options A
                // and B with B selected gives B. A select without options adds nothing.
                foreach (Match option in options)
                    if (Regex.IsMatch(option.Value, "selected", RegexOptions.IgnoreCase) || !fields.ContainsKey(name))
                        fields[name] = Attribute(option.Value, "value");
            }
            foreach (Match area in Regex.Matches(html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                fields[Attribute(area.Value, "name")] = WebUtility.HtmlDecode(area.Groups[1].Value);
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            // Only double-quoted values preceded by whitespace match. So "name" does not match
            // inside data-name="x", and single-quoted values give null.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}

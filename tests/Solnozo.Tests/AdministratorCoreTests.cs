/*
 * Checks login and logout, the main page, the menu, NoAccess and the breadcrumb against the shared
 * admin site and its seed data. The two consumers, kommune1 and kommune2, differ in categories and
 * modules. Each test opens its own Browser, so sessions do not mix. Most assertions check the
 * final URL after redirects or text in the returned HTML.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Solnozo.Tests
{
    /// <summary>Log in and out, the main page, the master page's menu, NoAccess, the breadcrumb.</summary>
    [Collection("admin")]
    public class AdministratorCoreTests
    {
        /// <summary>
        /// The consumer ID that the main page puts into kommune1's viewer and PDF links.
        /// </summary>
        private const string Kommune1 = "10000000-0000-0000-0000-000000000001";
        private readonly AdminSite site;

        public AdministratorCoreTests(AdminSite site)
        {
            this.site = site;
        }

        private static string Breadcrumb(Browser b)
        {
            // The breadcrumb panel's rendered client ID. The lazy match ends at its first </div>,
            // and a missing panel gives "".
            return Regex.Match(b.Html, "id=\"ctl00_Main_pnlBreadCrumb\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value.Trim();
        }

        [Fact]
        public void LogInLeadsToMainPageAndRefusesBadInput()
        {
            Browser b = site.NewBrowser();
            // Without a session, the redirect lands on the login page.
            b.Get("Default.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);

            b.LogIn("kommune1", "feil");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
            Assert.Contains("Ugyldig brukernavn/passord", b.Html);

            // Empty fields fail the required checks, so Main.aspx below still redirects to login.
            b.LogIn("", "");
            Assert.Contains("Brukernavn må fylles ut", b.Html);
            Assert.Contains("Passord må fylles ut", b.Html);
            b.Get("Main.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);

            b.LogIn("kommune1", "passord1");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);

            // The login page visited while logged in logs out.
            b.Get("LogIn.aspx");
            b.Get("Main.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune2", "passord2");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);
            b.Get("LogOut.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
            b.Get("Main.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
        }

        [Fact]
        public void MainPageListsCategoriesAndTemplates()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            // kommune1's seed data has two categories and three templates, one "Les mer" link and
            // one checkbox each.
            Assert.Equal(2, Regex.Matches(b.Html, ">Rediger kategori<").Count);
            Assert.Equal(2, Regex.Matches(b.Html, ">Rediger egne linker<").Count);
            Assert.Contains("http://localhost/Solnozo/Viewer.aspx?SubscriberConsumerID=" + Kommune1 + "&amp;eDocumentTemplateID=30000000-0000-0000-0000-000000000001", b.Html);
            Assert.Contains("<span>BH-01</span>", b.Html);
            // Besides the plain PDF link, there is one link per culture, here "en".
            Assert.Contains("PdfHandler.ashx?SubscriberConsumerID=" + Kommune1 + "&amp;eDocumentTemplateID=30000000-0000-0000-0000-000000000001&amp;culture=en\" target=\"_blank\">en</a>", b.Html);
            Assert.Contains("eDocumentTemplateID=30000000-0000-0000-0000-000000000002\" target=\"_blank\">PDF</a>", b.Html);
            Assert.Equal(3, Regex.Matches(b.Html, ">Les mer<").Count);
            Assert.Equal(3, Regex.Matches(b.Html, "type=\"checkbox\"").Count);
            // Field values only for the two templates with field relations.
            Assert.Equal(2, Regex.Matches(b.Html, ">Feltverdi<").Count);

            b = site.NewBrowser();
            b.LogIn("kommune2", "passord2");
            // kommune2 gets the empty-list text instead.
            Assert.Contains("Ingen kategorier", b.Html);
        }

        [Fact]
        public void MenuShowsTheConsumersModules()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            Assert.Contains("Testkommune 1", b.Html);
            Assert.Contains("href=\"Search.aspx\"", b.Html);
            Assert.Contains("href=\"Dibs.aspx\"", b.Html);

            b = site.NewBrowser();
            b.LogIn("kommune2", "passord2");
            Assert.Contains("Testkommune 2", b.Html);
            Assert.Contains("href=\"EditConsumerProfile.aspx\"", b.Html);
            Assert.Contains("href=\"LogOut.aspx\"", b.Html);
            Assert.DoesNotContain("href=\"Search.aspx\"", b.Html);
            Assert.DoesNotContain("href=\"Dibs.aspx\"", b.Html);
            // While logged in, a module the consumer lacks leads to NoAccess, not to login. The
            // anonymous request below goes to login.
            b.Get("Search.aspx");
            Assert.EndsWith("/NoAccess.aspx", b.Url.AbsolutePath);
            Assert.Contains("Du har ikke tilgang", b.Html);

            b = site.NewBrowser();
            b.Get("Search.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
        }

        [Fact]
        public void BreadcrumbFollowsThePagesInTheSession()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            Assert.Equal("<a href=\"/Main.aspx\">Hovedside</a>", Breadcrumb(b));

            // Takes the postback target of the first "Rediger kategori" link, whose quotes render
            // as &#39;. Either category may come first, hence the alternation below.
            string edit = Regex.Match(b.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">Rediger kategori").Groups[1].Value;
            b.PostBack(edit, "");
            Assert.Contains("/EditCategory.aspx", b.Url.AbsolutePath);
            Assert.Matches("Hovedside</a> &gt; (Bygg|Barnehage) &gt; Rediger kategori$", Breadcrumb(b));

            // A page that pushes its crumb on every load keeps one.
            b.Get("SelectFieldRelation.aspx?eDocumentTemplateID=30000000-0000-0000-0000-000000000001&SubscriptionID=40000000-0000-0000-0000-000000000001&Name=Barnehageplass&CategoryName=Barnehage");
            // Loads the same URL again. Pushing the crumb twice would repeat "Rediger feltverdi"
            // in the trail below.
            b.Get(b.Url.PathAndQuery.TrimStart('/'));
            // The '&' in the field name is encoded as &amp;, and the crumbs are separated by &gt;.
            Assert.Equal("<a href=\"/Main.aspx\">Hovedside</a> &gt; Barnehage &gt; Barnehageplass &gt; Rediger feltverdi for Barnehage &amp; SFO", Breadcrumb(b));

            // Opening the main page resets the trail to its single crumb.
            b.Get("Main.aspx");
            Assert.Equal("<a href=\"/Main.aspx\">Hovedside</a>", Breadcrumb(b));
        }
    }
}

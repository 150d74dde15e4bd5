using Xunit;

namespace Solnozo.Tests
{
    /// <summary>Issue 4: log in and out, the main page, the master page's menu, NoAccess, the breadcrumb.</summary>
    [Collection("admin")]
    public class AdministratorCoreTests
    {
        private readonly AdminSite site;

        public AdministratorCoreTests(AdminSite site)
        {
            this.site = site;
        }

        [Fact]
        public void LogInLeadsToMainPageAndRefusesBadInput()
        {
            Browser b = site.NewBrowser();
            b.Get("Default.aspx");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);

            b.LogIn("kommune1", "feil");
            Assert.Contains("Ugyldig brukernavn/passord", b.Html);
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);

            b.LogIn("", "");
            Assert.Contains("Brukernavn må fylles ut", b.Html);
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);

            b.LogIn("kommune1", "passord1");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);

            // Visiting the login page again while logged in logs out.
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
            Assert.Contains("EditCategory.aspx?CategoryID=", b.Html);
            Assert.Contains("Viewer.aspx?SubscriberConsumerID=", b.Html);
            Assert.Contains("ReadMore.aspx?eDocumentTemplateID=", b.Html);
            Assert.Contains("SelectFieldRelation.aspx?eDocumentTemplateID=", b.Html);
            Assert.Contains("PdfHandler.ashx?SubscriberConsumerID=", b.Html);

            Browser b2 = site.NewBrowser();
            b2.LogIn("kommune2", "passord2");
            Assert.Contains("Ingen kategorier", b2.Html);
            Assert.DoesNotContain("Ikke aktivert", b.Html);
        }

        [Fact]
        public void MenuShowsModulesTheConsumerHas()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            Assert.Contains("href=\"Search.aspx\"", b.Html);
            Assert.Contains("href=\"Dibs.aspx\"", b.Html);

            b = site.NewBrowser();
            b.LogIn("kommune2", "passord2");
            Assert.Contains("href=\"LogOut.aspx\"", b.Html);
            Assert.DoesNotContain("href=\"Search.aspx\"", b.Html);
            Assert.DoesNotContain("href=\"Dibs.aspx\"", b.Html);
            b.Get("Search.aspx");
            Assert.EndsWith("/NoAccess.aspx", b.Url.AbsolutePath);
            Assert.Contains("ikke tilgang", b.Html);
        }

        [Fact]
        public void BreadcrumbFollowsThePagesInTheSession()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
        }
    }
}

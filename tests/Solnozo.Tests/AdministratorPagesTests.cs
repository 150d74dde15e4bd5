/*
 * Drives the Administrator's category, link, consumer-profile, subscription, XSL-parameter and
 * settings pages end to end. Each test uses a Browser from the shared AdminSite fixture, posts
 * forms and __doPostBack links, and asserts on the returned HTML. A test usually submits bad input
 * to check the page's message, then makes a valid save. It then logs in again in a fresh Browser
 * and reads the value back, so the check sees stored data and not the page that just posted.
 * Target and Value scrape postback targets and text-box values out of the HTML. Several tests put
 * seeded values back at the end, using the reset links, level 0 or deleting what they added.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Solnozo.Tests
{
    /// <summary>
    /// The category, profile and subscription pages of the Administrator, through the started site.
    /// </summary>
    [Collection("admin")]
    public class AdministratorPagesTests
    {
        /// <summary>
        /// Name prefix of controls in the Main content placeholder. Prepending it to a button ID
        /// gives the __doPostBack event target that PostBack sends.
        /// </summary>
        private const string M = "ctl00$Main$";
        /// <summary>
        /// IDs of seeded rows, passed in query strings: one category and four subscriptions.
        /// </summary>
        private const string Category1 = "20000000-0000-0000-0000-000000000001";
        private const string Sub1 = "40000000-0000-0000-0000-000000000001";
        private const string Sub2 = "40000000-0000-0000-0000-000000000002";
        private const string Sub3 = "40000000-0000-0000-0000-000000000003";
        private const string Sub4 = "40000000-0000-0000-0000-000000000004";
        /// <summary>
        /// Shared started site from the "admin" collection fixture. It hands out new browsers and
        /// the path of the data file that the settings page writes.
        /// </summary>
        private readonly AdminSite site;

        public AdministratorPagesTests(AdminSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Returns a new Browser from the fixture, already logged in, with the first test account
        /// as the default. Tests call it again after a save so the readback happens in a different
        /// browser.
        /// </summary>
        private Browser LogIn(string user = "kommune1", string password = "passord1")
        {
            Browser b = site.NewBrowser();
            b.LogIn(user, password);
            return b;
        }

        /// <summary>The postback target of the link with the text that first follows the marker.</summary>
        private static string Target(string html, string marker, string text)
        {
            // Cuts the HTML at the first occurrence of the marker, then finds the first link after
            // it that calls __doPostBack('target','') and has exactly this text. The quotes appear
            // HTML-encoded as &#39;. The marker picks the row and the text picks the button, e.g.
            // marker "Lenke P5" with "Slett" gives that row's delete target. The text goes into
            // the pattern unescaped, and a marker that is absent makes Substring throw.
            Match m = Regex.Match(html.Substring(html.IndexOf(marker)), "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>" + text + "<");
            Assert.True(m.Success, text + " after " + marker);
            return m.Groups[1].Value;
        }

        /// <summary>The value of the text box with the ID.</summary>
        private static string Value(Browser b, string id)
        {
            // b.Name turns a control ID into its rendered form name. The regex finds that input
            // tag and pulls out its value attribute, which is HTML-decoded so characters like &
            // compare as typed. An input without a value attribute yields "", which the start/stop
            // test uses to check an empty stop date.
            string input = Regex.Match(b.Html, "<input[^>]*name=\"" + Regex.Escape(b.Name(id)) + "\"[^>]*>").Value;
            return WebUtility.HtmlDecode(Regex.Match(input, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>
        /// Saves name, description and image URL, and checks the redirect to Main and the new name
        /// shown there. After a new login it reads the values back, then resets so the category has
        /// its seeded name again.
        /// </summary>
        [Fact]
        public void EditCategory_SavesToMainPage_AndResetsToDefaults()
        {
            Browser b = LogIn();
            b.Get("EditCategory.aspx?CategoryID=" + Category1);
            Assert.Equal("Barnehage og skole", Value(b, "txtCategoryName"));
            // PostBack takes the event target, the event argument (empty here), then alternating
            // field names and values.
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtCategoryName"), "Kategori P5", b.Name("txtDescription"), "Beskrivelse P5", b.Name("txtImageUrl"), "http://p5.example/b.png");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);
            Assert.Contains("Kategori P5", b.Html);

            b = LogIn();
            b.Get("EditCategory.aspx?CategoryID=" + Category1);
            Assert.Equal("Kategori P5", Value(b, "txtCategoryName"));
            // The description is a textarea: its text sits between the tags rather than in a value
            // attribute, so Value cannot read it.
            Assert.Contains("Beskrivelse P5</textarea>", b.Html);
            b.PostBack(M + "lnkBtnResetCategory", "");
            Assert.Contains("Standardverdier gjennopprettet.", b.Html);
            Assert.Equal("Barnehage og skole", Value(b, "txtCategoryName"));
        }

        /// <summary>
        /// Adds a link, edits it through the grid's edit mode, then deletes it. It also checks that
        /// a delete posted after logging out is sent to the login page and removes nothing.
        /// </summary>
        [Fact]
        public void EditCategoryLinks_AddsChecksUrlEditsAndDeletes()
        {
            Browser b = LogIn();
            string page = "EditCategoryLinks.aspx?CategoryID=" + Category1;
            b.Get(page);
            // An invalid URL must show the message and add no row.
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtLinkName"), "Lenke P5", b.Name("txtUrl"), "ikke en url");
            Assert.Contains("Ugyldig URL.", b.Html);
            Assert.DoesNotContain("Lenke P5</td>", b.Html);
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtLinkName"), "Lenke P5", b.Name("txtUrl"), "http://p5.example/lenke", b.Name("ddlLinkType"), "DOC", b.Name("txtComment"), "Kommentar P5");
            Assert.Contains("<td>Lenke P5</td><td>http://p5.example/lenke</td><td>Nei</td><td>DOC</td><td>Kommentar P5</td>", b.Html);
            // The added link is listed above the seeded Opptaksregler link.
            Assert.True(b.Html.IndexOf("Lenke P5</td>") < b.Html.IndexOf("Opptaksregler</td>"));

            // Endre switches the row to edit mode, where its boxes get dg-prefixed IDs. The first
            // of them serves as marker for that row's Lagre link. Sending dgChkTarget_blank as
            // "on" shows as Ja in the third column after the reload.
            b.PostBack(Target(b.Html, "Lenke P5", "Endre"), "");
            b.PostBack(Target(b.Html, "dgTxtLinkName", "Lagre"), "", b.Name("dgTxtLinkName"), "Lenke P5 endret", b.Name("dgTxtUrl"), "http://p5.example/endret", b.Name("dgChkTarget_blank"), "on");
            b.Get(page);
            Assert.Contains("<td>Lenke P5 endret</td><td>http://p5.example/endret</td><td>Ja</td>", b.Html);

            b.PostBack(Target(b.Html, "Lenke P5 endret", "Slett"), "");
            b.Get(page);
            Assert.DoesNotContain("Lenke P5", b.Html);
            Assert.Contains("Opptaksregler", b.Html);

            // Logged out in between: the delete leads to the login page and deletes nothing.
            b.Get("LogOut.aspx");
            // Back restores the HTML from before the logout, so its delete link can still be
            // posted without a logged-in session.
            b.Back();
            b.PostBack(Target(b.Html, "Opptaksregler", "Slett"), "");
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
            // A fresh login shows that the seeded link is still there.
            b = LogIn();
            b.Get(page);
            Assert.Contains("Opptaksregler", b.Html);
        }

        /// <summary>
        /// Two bad return URLs are refused with one message each. Valid http and https URLs are
        /// then saved and read back after a new login.
        /// </summary>
        [Fact]
        public void EditConsumerProfile_RefusesInvalidUrls_AndSaves()
        {
            Browser b = LogIn();
            b.Get("EditConsumerProfile.aspx");
            Assert.Equal("http://kommune1.example/takk", Value(b, "txtReturnUrlSend"));
            // txtReturnUrlAbort is not posted here, so only the two invalid fields produce
            // messages, counted with Regex.Matches.
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtReturnUrlSend"), "ikke en url", b.Name("txtReturnUrlSave"), "heller ikke");
            Assert.Equal(2, Regex.Matches(b.Html, "Ugyldig URL.").Count);
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtReturnUrlSend"), "http://p5.example/sendt", b.Name("txtReturnUrlAbort"), "http://p5.example/avbrutt", b.Name("txtReturnUrlSave"), "https://p5.example/lagret");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);

            b = LogIn();
            b.Get("EditConsumerProfile.aspx");
            Assert.Equal("http://p5.example/sendt", Value(b, "txtReturnUrlSend"));
            Assert.Equal("http://p5.example/avbrutt", Value(b, "txtReturnUrlAbort"));
            Assert.Equal("https://p5.example/lagret", Value(b, "txtReturnUrlSave"));
        }

        /// <summary>
        /// Sets the three return URLs of one subscription. Leaving SubscriptionID out of the query
        /// makes the page show an error instead of the form.
        /// </summary>
        [Fact]
        public void ReturnUrlOnSubscription_Saves_AndWantsSubscriptionID()
        {
            Browser b = LogIn();
            string page = "ReturnUrlOnSubscription.aspx?SubscriptionID=" + Sub2 + "&Name=Skolebytte&CategoryName=Barnehage";
            b.Get(page);
            Assert.Contains("Skolebytte</span>", b.Html);
            // Only the abort URL is sent, and it is invalid; that alone is enough for the message.
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtReturnUrlAbort"), "ikke en url");
            Assert.Contains("Ugyldig URL.", b.Html);
            b.PostBack(M + "lnkBtnSave", "", b.Name("txtReturnUrlSend"), "http://p5.example/s", b.Name("txtReturnUrlAbort"), "http://p5.example/a", b.Name("txtReturnUrlSave"), "http://p5.example/l");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);

            b = LogIn();
            b.Get(page);
            Assert.Equal("http://p5.example/s", Value(b, "txtReturnUrlSend"));
            Assert.Equal("http://p5.example/a", Value(b, "txtReturnUrlAbort"));
            Assert.Equal("http://p5.example/l", Value(b, "txtReturnUrlSave"));

            // Without SubscriptionID in the query the page shows its error message in place of the
            // form.
            b.Get("ReturnUrlOnSubscription.aspx");
            Assert.Contains("Ugyldig forespørsel. Ingen abonnementsID i URL'en.", b.Html);
        }

        /// <summary>
        /// Covers the read-more links of one subscription: input checks, order numbering, moving
        /// down, editing in the grid and deleting. It ends by removing both links it added.
        /// </summary>
        [Fact]
        public void ReadMore_ChecksInput_AddsAfterExisting_EditsMovesAndDeletes()
        {
            Browser b = LogIn();
            string page = "ReadMore.aspx?SubscriptionID=" + Sub2 + "&Name=Skolebytte&CategoryName=Barnehage";
            b.Get(page);
            string add = M + "lnkBtnSaveReadMoreLink";
            // Each refused post tests one rule: an empty title, an empty URL, then a URL
            // containing a space. None of them may add a Zeta row.
            b.PostBack(add, "", b.Name("txtLinkName"), "", b.Name("txtUrl"), "p5.example");
            Assert.Contains("Tittel må fylles ut.", b.Html);
            b.PostBack(add, "", b.Name("txtLinkName"), "Zeta", b.Name("txtUrl"), "");
            Assert.Contains("URL må fylles ut.", b.Html);
            b.PostBack(add, "", b.Name("txtLinkName"), "Zeta", b.Name("txtUrl"), "http://p5 example");
            Assert.Contains("Ugyldig URL.", b.Html);
            Assert.DoesNotContain("<td>Zeta</td>", b.Html);

            b.PostBack(add, "", b.Name("txtLinkName"), "Zeta", b.Name("txtUrl"), "p5.example/zeta");
            b.PostBack(add, "", b.Name("txtLinkName"), "Alfa", b.Name("txtUrl"), "https://p5.example/alfa");
            b = LogIn();
            b.Get(page);
            Assert.Contains("<td>Zeta</td><td>http://p5.example/zeta</td><td>0</td>", b.Html);
            Assert.Contains("<td>Alfa</td><td>https://p5.example/alfa</td><td>1</td>", b.Html);
            // In the HTML from Zeta onward, the first Opp link is rendered disabled: the top row
            // cannot move up.
            Assert.Contains("<a class=\"aspNetDisabled\">Opp</a>", b.Html.Substring(b.Html.IndexOf("Zeta")));

            // Ned moves Zeta below Alfa, which is why Zeta later shows order 1.
            b.PostBack(Target(b.Html, "<td>Zeta", "Ned"), "");
            b.PostBack(Target(b.Html, "<td>Zeta", "Endre"), "");
            // In edit mode the row's text boxes have generated names inside the grid, gathered
            // here in page order: boxes[0] is the title and boxes[1] the URL. boxes[1] also serves
            // as marker for the Lagre link that follows it.
            string[] boxes = Regex.Matches(b.Html, "name=\"([^\"]*dgReadMoresOnEDocumentTemplate[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            b.PostBack(Target(b.Html, boxes[1], "Lagre"), "", boxes[0], "Zeta endret", boxes[1], "http://p5.example/z2");
            b.PostBack(Target(b.Html, "<td>Alfa", "Slett"), "");
            b.Get(page);
            Assert.Contains("<td>Zeta endret</td><td>http://p5.example/z2</td><td>1</td>", b.Html);
            Assert.DoesNotContain("Alfa", b.Html);
            // Deletes the last added link, so neither link is left behind.
            b.PostBack(Target(b.Html, "<td>Zeta", "Slett"), "");
        }

        /// <summary>
        /// Each subscription page opened with these query parameters shows the category and
        /// template names in its breadcrumb and label, HTML-encoded.
        /// </summary>
        [Fact]
        public void SubscriptionPages_NameTheCategoryAndTemplateOnTheFirstVisit()
        {
            foreach (string page in new[] { "ReadMore", "ReturnUrlOnSubscription", "SecurityLevelOnSubscription", "StartStopSubscription" })
            {
                Browser b = LogIn();
                // Name arrives URL-encoded ("+" for space, %3C for "<"), so the page must show
                // "Skolebytte < 10" encoded as "Skolebytte &lt; 10".
                b.Get(page + ".aspx?SubscriptionID=" + Sub2 + "&Name=Skolebytte+%3C+10&CategoryName=Barnehage");
                // Runs of whitespace are collapsed first, so line breaks in the breadcrumb markup
                // don't affect the match.
                Assert.Contains("Hovedside</a> &gt; Barnehage &gt; Skolebytte &lt; 10 &gt;", Regex.Replace(b.Html, "\\s+", " "));
                Assert.Contains(">Skolebytte &lt; 10</span>", b.Html);
            }
        }

        /// <summary>
        /// Saves level 4 for the first account and reads it back, then sets it to 0 again. For the
        /// other account levels 3 and 4 are disabled, and posting 4 anyway is refused.
        /// </summary>
        [Fact]
        public void SecurityLevel_Saves_AndLevels3And4NeedIdPorten()
        {
            Browser b = LogIn();
            string page = "SecurityLevelOnSubscription.aspx?SubscriptionID=" + Sub2 + "&Name=Skolebytte&CategoryName=Barnehage";
            b.Get(page);
            // For the first account no option is disabled.
            Assert.DoesNotContain("disabled", b.Html);
            b.PostBack(M + "lnkBtnSave", "", b.Name("ddlSecurityLevel"), "4");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);
            b = LogIn();
            b.Get(page);
            Assert.Contains("<option selected=\"selected\" value=\"4\">", b.Html);
            // Puts the level back to 0.
            b.PostBack(M + "lnkBtnSave", "", b.Name("ddlSecurityLevel"), "0");

            // The other account sees options 3 and 4 disabled and 2 enabled. A forged post of 4
            // shows the refusal message and leaves the stored level at 0.
            b = LogIn("kommune3", "passord3");
            page = "SecurityLevelOnSubscription.aspx?SubscriptionID=" + Sub4 + "&Name=Bygg&CategoryName=Bygg";
            b.Get(page);
            Assert.Contains("<option value=\"3\" disabled=\"disabled\">", b.Html);
            Assert.Contains("<option value=\"4\" disabled=\"disabled\">", b.Html);
            Assert.Contains("<option value=\"2\">", b.Html);
            b.PostBack(M + "lnkBtnSave", "", b.Name("ddlSecurityLevel"), "4");
            Assert.Contains("Sikkerhetsnivå 3 og 4 krever innlogging med ID-porten.", b.Html);
            b.Get(page);
            Assert.Contains("<option selected=\"selected\" value=\"0\">", b.Html);
        }

        /// <summary>
        /// Checks the start and stop dates against the template's window and the DD.MM.YYYY format,
        /// then saves valid dates. It also checks that the fields of Sub3 are disabled until its
        /// enable box is posted checked.
        /// </summary>
        [Fact]
        public void StartStop_RefusesDatesOutsideTemplateAndBadFormat_AndSaves()
        {
            Browser b = LogIn();
            string page = "StartStopSubscription.aspx?SubscriptionID=" + Sub1 + "&Name=Barnehage&CategoryName=Barnehage";
            b.Get(page);
            string start = Value(b, "txtStart");
            // Post submits btnSave as an ordinary submit button by name, not through __doPostBack.
            b.Post(b.Name("btnSave"), b.Name("txtStart"), "31.12.2019");
            // The messages bound the dates by the template's range: start after 01.01.2020, stop
            // before 31.12.2030. "32.13.2024" has no such day or month and gets the format message
            // instead.
            Assert.Contains("Start dato må være etter 01.01.2020", b.Html);
            b.Post(b.Name("btnSave"), b.Name("txtStart"), "01.02.2024", b.Name("txtStopp"), "01.01.2031");
            Assert.Contains("Stopp dato må være før 31.12.2030", b.Html);
            b.Post(b.Name("btnSave"), b.Name("txtStart"), "32.13.2024");
            Assert.Contains("Ugyldig format. Må være DD.MM.YYYY", b.Html);
            // None of the refused posts stored anything: start is unchanged and stop is still
            // empty.
            b.Get(page);
            Assert.Equal(start, Value(b, "txtStart"));
            Assert.Equal("", Value(b, "txtStopp"));

            b.Post(b.Name("btnSave"), b.Name("txtStart"), "01.02.2024", b.Name("txtStopp"), "30.06.2029");
            Assert.EndsWith("/Main.aspx", b.Url.AbsolutePath);
            b = LogIn();
            b.Get(page);
            Assert.Equal("01.02.2024", Value(b, "txtStart"));
            Assert.Equal("30.06.2029", Value(b, "txtStopp"));

            // Sub3 renders its date fields disabled. Posting back chkEnabled with "on" as both
            // target and value re-renders them enabled.
            b.Get("StartStopSubscription.aspx?SubscriptionID=" + Sub3 + "&Name=Bygg&CategoryName=Bygg");
            Assert.Contains("disabled=\"disabled\"", b.Html);
            b.PostBack(b.Name("chkEnabled"), "", b.Name("chkEnabled"), "on");
            Assert.DoesNotContain("disabled=\"disabled\"", b.Html);
        }

        /// <summary>
        /// The signing checkbox on the main page stores its state as soon as it is posted, with no
        /// save button.
        /// </summary>
        [Fact]
        public void Signing_CheckboxOnMainPageStoresAtOnce()
        {
            Browser b = LogIn();
            // The page right after login lists the subscriptions. The checkbox taken is the first
            // one after Sub1's link, and it must start unchecked.
            string box = Regex.Match(b.Html.Substring(b.Html.IndexOf("SubscriptionID=" + Sub1)), "<input[^>]*type=\"checkbox\"[^>]*>").Value;
            Assert.DoesNotContain("checked", box);
            string name = Regex.Match(box, "name=\"([^\"]*)\"").Groups[1].Value;
            // The checkbox is its own postback target, so sending its name as target with value
            // "on" stores the change.
            b.PostBack(name, "", name, "on");
            b.Get("Main.aspx");
            Assert.Contains("name=\"" + name + "\" checked=\"checked\"", b.Html);

            // A new login must still show the box checked.
            b = LogIn();
            Assert.Contains("name=\"" + name + "\" checked=\"checked\"", b.Html);
        }

        /// <summary>
        /// Checks the rendering of one subscription's XSL parameters, then validation, a save, a
        /// reset to defaults, and the empty case.
        /// </summary>
        [Fact]
        public void XslParams_ShowsChecksSavesAndResets()
        {
            Browser b = LogIn();
            string page = "XslParamsOnSubscription.aspx?SubscriptionID=" + Sub1 + "&Name=Barnehage";
            b.Get(page);
            // Required parameters carry an asterisk and a three-digit hint is shown. A boolean
            // renders as a checked checkbox and the language as a select with nb chosen.
            // intern_kode must not appear at all.
            Assert.Contains("Kommunenavn *", b.Html);
            Assert.Contains("Krev vedlegg *", b.Html);
            Assert.Contains("Høyst tre sifre", b.Html);
            Assert.Contains("type=\"checkbox\" name=\"" + b.Name("vis_logo$0") + "\" checked=\"checked\"", b.Html);
            Assert.Contains("<option selected=\"selected\" value=\"nb\">", b.Html);
            Assert.DoesNotContain("intern_kode", b.Html);
            string save = b.Name("_btnSave");

            // "abc" fails the xs:integer type check. "1234" is an integer but breaks the
            // three-digit rule, so nothing is saved. Only the third post, with 12, saves.
            b.Post(save, b.Name("maks_antall"), "abc");
            Assert.Contains("'abc' er ikke en gyldig xs:integer.", b.Html);
            b.Post(save, b.Name("maks_antall"), "1234");
            Assert.Contains("Verdiene ble ikke lagret", b.Html);
            b.Post(save, b.Name("maks_antall"), "12", b.Name("kommunenavn"), "P5 kommune", b.Name("maalform"), "nn");
            Assert.Contains("Verdier lagret", b.Html);

            b = LogIn();
            b.Get(page);
            Assert.Equal("12", Value(b, "maks_antall"));
            Assert.Equal("P5 kommune", Value(b, "kommunenavn"));
            Assert.Contains("<option selected=\"selected\" value=\"nn\">", b.Html);
            // Reset restores the defaults, 10 and "Kommunen", as the reload shows.
            b.Post(b.Name("_btnReset"));
            b.Get(page);
            Assert.Equal("10", Value(b, "maks_antall"));
            Assert.Equal("Kommunen", Value(b, "kommunenavn"));

            // Sub3 has no parameters and the page says so.
            b.Get("XslParamsOnSubscription.aspx?SubscriptionID=" + Sub3 + "&Name=Bygg");
            Assert.Contains("Ingen parametre for denne skjermdialogen.", b.Html);
        }

        /// <summary>
        /// Reads and saves two text settings. The other entries in the data file must survive the
        /// save, and a save posted after logging out goes to the login page.
        /// </summary>
        [Fact]
        public void Dibs_LoadsAndSavesInPropertyBag_KeepingOtherEntries()
        {
            Browser b = LogIn();
            b.Get("Dibs.aspx");
            Assert.Equal("90001", Value(b, "txtMerchantId"));
            Assert.Equal("hemmelig1", Value(b, "txtHmacNøkkel"));
            // A checkbox on the page starts checked.
            Assert.Contains("checked=\"checked\"", b.Html);
            b.Post(b.Name("btnSave"), b.Name("txtMerchantId"), "P5-123", b.Name("txtHmacNøkkel"), "nøkkel-p5");
            Assert.Contains("Lagret.", b.Html);

            b = LogIn();
            b.Get("Dibs.aspx");
            Assert.Equal("P5-123", Value(b, "txtMerchantId"));
            Assert.Equal("nøkkel-p5", Value(b, "txtHmacNøkkel"));
            // "tema=blaa" is an entry the page does not edit; finding it still in the data file
            // shows the save kept other entries.
            Assert.Contains("tema=blaa", File.ReadAllText(site.DataFile));

            // Logged out in between: the save leads to the login page.
            b.Get("LogOut.aspx");
            // Back restores the pre-logout form, so its save button can be posted without a
            // session.
            b.Back();
            b.Post(b.Name("btnSave"));
            Assert.EndsWith("/LogIn.aspx", b.Url.AbsolutePath);
        }

        [Fact]
        public void PdfHandler_ReturnsTemplatePdf_FromMainPageLink()
        {
            Browser b = LogIn();
            // Takes the handler link that ends in culture=en from the main page. Its &amp;
            // separators are decoded before the request.
            string link = Regex.Match(b.Html, "href=\"(PdfHandler\\.ashx\\?[^\"]*culture=en)\"").Groups[1].Value;
            Assert.NotEqual("", link);
            b.Get(WebUtility.HtmlDecode(link));
            // "%PDF" is the signature that every PDF file starts with.
            Assert.StartsWith("%PDF", b.Html);
        }
    }
}

/*
 * Exercises the field relation pages through a logged-in Browser on the shared AdminSite. These
 * cover choosing a relation, sorting and custom ordering, creating, editing and deleting key
 * values, nested child relations, copying values from another template, and importing values from
 * XML sources. Open logs in and loads a page. Target and Row scrape postback targets and a row's
 * control-name prefix out of the HTML. Click posts image buttons the way a browser does, and
 * Create fills in the add form. Sequence reads the custom order column. After an action the tests
 * usually reload the page, so what they check is stored data.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Solnozo.Tests
{
    /// <summary>Field values (field relations), copying values, and XML import.</summary>
    [Collection("admin")]
    public class FieldRelationTests
    {
        /// <summary>
        /// T1 and T2 open the relation choice for two seeded templates. T1 leads straight to its
        /// relation, while T2 lists several. Skole opens one of T2's relations that is kept in a
        /// custom order.
        /// </summary>
        private const string T1 = "SelectFieldRelation.aspx?eDocumentTemplateID=30000000-0000-0000-0000-000000000001&SubscriptionID=40000000-0000-0000-0000-000000000001&Name=S%C3%B8knad+om+barnehageplass&CategoryName=Barnehage";
        private const string T2 = "SelectFieldRelation.aspx?eDocumentTemplateID=30000000-0000-0000-0000-000000000002&SubscriptionID=40000000-0000-0000-0000-000000000002&Name=Melding+om+skolebytte&CategoryName=Barnehage";
        private const string Skole = "ShowFieldRelation.aspx?FieldRelationID=50000000-0000-0000-0000-000000000003&FieldRelationCaption=Skole&FieldRelationName=Skole";
        /// <summary>
        /// Control IDs of the key-value boxes of the Barnehage and Skole relations. Create appends
        /// "_caption" to reach the matching caption box.
        /// </summary>
        private const string Barnehage = "f0000001000000000000000000000000", SkoleKey = "f0000006000000000000000000000000";
        private readonly AdminSite site;

        public FieldRelationTests(AdminSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Gives a new logged-in Browser that has already loaded the page.
        /// </summary>
        private Browser Open(string page)
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            b.Get(page);
            return b;
        }

        /// <summary>The __doPostBack target of the link with this text.</summary>
        private static string Target(Browser b, string text)
        {
            // Here the text is regex-escaped and must be the whole link text up to </a>. When
            // nothing matches, the empty string comes back.
            return Regex.Match(b.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">" + Regex.Escape(text) + "</a>").Groups[1].Value;
        }

        /// <summary>The naming prefix of the table row showing this text.</summary>
        private static string Row(Browser b, string text)
        {
            // Splits the HTML into rows non-greedily across lines and takes the first row that has
            // the text as a whole element content. It returns the name prefix ending in "$" found
            // before lnkEdit, lnkSave or lnkDelete in that row. Appending a control ID to the
            // prefix addresses that row's control. First throws if no row holds the text.
            Match row = Regex.Matches(b.Html, "<tr.*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .First(m => m.Value.Contains(">" + text + "<"));
            return Regex.Match(row.Value, "name=\"([^\"]*\\$)(lnkEdit|lnkSave|lnkDelete)\"").Groups[1].Value;
        }

        private static void Click(Browser b, string image, params string[] pairs)
        {
            // An image button posts its click as name.x and name.y coordinates, and ASP.NET raises
            // the click from them. Extra name/value pairs follow as form fields.
            b.Post(image + ".x", new[] { image + ".x", "1", image + ".y", "1" }.Concat(pairs).ToArray());
        }

        private static void Create(Browser b, string key, string value, string caption, params string[] pairs)
        {
            // Posts the [Opprett] link with the key box and its caption box filled in. Extra pairs
            // add other columns or the ___from date.
            b.PostBack(Target(b, "[Opprett]"), "", new[] { b.Name(key), value, b.Name(key + "_caption"), caption }.Concat(pairs).ToArray());
        }

        /// <summary>The sequence numbers and key values of the custom-ordered rows, in page order.</summary>
        private static string[] Sequence(Browser b)
        {
            // Pairs a right-aligned number cell with the next cell whose text starts with SK, e.g.
            // "0:SK1". Only rows with SK keys are counted, which fits the Skole relation.
            return Regex.Matches(b.Html, "<td align=\"right\">(\\d+)</td>.*?<td>(SK\\w+)</td>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value).ToArray();
        }

        /// <summary>
        /// T1 redirects straight to its relation page and shows it. T2 lists its relations, and the
        /// link for a second one opens that relation. A template without relations shows the
        /// "nothing to edit" message.
        /// </summary>
        [Fact]
        public void SelectFieldRelationGoesToTheOnlyRelationListsSeveralOrSaysNone()
        {
            Browser b = Open(T1);
            Assert.Contains("ShowFieldRelation.aspx", b.Url.AbsolutePath);
            Assert.Contains("FieldRelationName=Barnehage", b.Url.Query);
            Assert.Contains("Solsikken barnehage", b.Html);
            Assert.Contains("Rediger feltverdi for Barnehage &amp; SFO", b.Html);

            b.Get(T2);
            Assert.EndsWith("/SelectFieldRelation.aspx", b.Url.AbsolutePath);
            Assert.Contains(">Skole</a>", b.Html);
            // The href is HTML-encoded in the page, so it is decoded before the Get.
            b.Get(WebUtility.HtmlDecode(Regex.Match(b.Html, "href=\"([^\"]*)\">SFO &amp; AKS</a>").Groups[1].Value));
            Assert.Contains("Rediger feltverdi for SFO &amp; AKS", b.Html);

            b.Get("SelectFieldRelation.aspx?eDocumentTemplateID=30000000-0000-0000-0000-000000000003&SubscriptionID=40000000-0000-0000-0000-000000000003&Name=Byggesoknad");
            Assert.Contains("Ingen felter å redigere", b.Html);
        }

        /// <summary>
        /// Clicking a column header sorts by it, and clicking again reverses the order. In a
        /// custom-ordered relation, the move-down button swaps a row with the next one.
        /// </summary>
        [Fact]
        public void ValuesSortByColumnAndMoveInCustomOrder()
        {
            Browser b = Open(T1);
            // The first click on Telefon orders the rows BH001, BH002, BH900; the second reverses
            // them.
            b.PostBack(Target(b, "Telefon"), "");
            Assert.True(b.Html.IndexOf(">BH001<") < b.Html.IndexOf(">BH002<") && b.Html.IndexOf(">BH002<") < b.Html.IndexOf(">BH900<"));
            b.PostBack(Target(b, "Telefon"), "");
            Assert.True(b.Html.IndexOf(">BH900<") < b.Html.IndexOf(">BH002<") && b.Html.IndexOf(">BH002<") < b.Html.IndexOf(">BH001<"));

            b.Get(T2);
            b.Get(Skole);
            // The order column header, whose ø is entity-encoded in the page.
            Assert.Contains("Rekkef&#248;lge", b.Html);
            string[] before = Sequence(b);
            // The move-down button named by b.Name swaps the first two rows. E.g. before
            // ["0:SK1","1:SK2"] gives after ["0:SK2","1:SK1"].
            Click(b, b.Name("lnkMoveDown"));
            b.Get(Skole);
            string[] after = Sequence(b);
            Assert.Equal("0:" + before[1].Split(':')[1], after[0]);
            Assert.Equal("1:" + before[0].Split(':')[1], after[1]);
        }

        [Fact]
        public void CreateItemChecksTheValueAndDatesAndAddsIt()
        {
            Browser b = Open(T1);
            // Each refused create tests one rule: an empty value, a "<" in the value, the
            // impossible date 31 February, and a key that already exists.
            Create(b, Barnehage, "", "Uten verdi");
            Assert.Contains("Du må angi verdi for Barnehage", b.Html);
            Create(b, Barnehage, "T<3", "Ugyldig");
            Assert.Contains("Barnehage inneholder et eller flere ugyldige tegn: &lt;", b.Html);
            Create(b, Barnehage, "TST3", "Feil dato", b.Name("___from"), "31.02.2026");
            Assert.Contains("Ugyldig dato", b.Html);
            Create(b, Barnehage, "BH001", "Dobbel", b.Name("___from"), "");
            Assert.Contains("Felt med nøkkelverdi 'BH001' finnes allerede.", b.Html);

            // A valid create with an address and a from-date. After the reload the row shows key,
            // caption and address in that order, with the date further along the same row.
            Create(b, Barnehage, "TST3", "Testbarnehage tre", b.Name("Adresse"), "Testveien 3", b.Name("___from"), "01.02.2026");
            Assert.Contains("Verdi opprettet", b.Html);
            b.Get(b.Url.PathAndQuery);
            Assert.Matches("<td>TST3</td><td>Testbarnehage tre</td><td>Testveien 3</td>.*?<td>01.02.2026</td>", b.Html);
        }

        [Fact]
        public void EditAndDeleteValues()
        {
            // Adds a row to edit and delete, then checks that deleting in the custom-ordered Skole
            // relation renumbers the rows after it.
            Browser b = Open(T1);
            Create(b, Barnehage, "TST4", "Testbarnehage fire", b.Name("Adresse"), "Gammel vei");
            string row = Row(b, "TST4");
            Click(b, row + "lnkEdit");
            // Saving with no change is refused with a message.
            Click(b, row + "lnkSave");
            Assert.Contains("Ingen endringer ble gjort. Verdi ikke lagret.", b.Html);
            Click(b, row + "lnkEdit");
            // Cancel throws away the value typed into the row's first editable box, named prefix +
            // "0".
            Click(b, row + "lnkCancel", row + "0", "Avbrutt vei");
            Click(b, row + "lnkEdit");
            Click(b, row + "lnkSave", row + "0", "Ny vei");
            Assert.Contains("Endring lagret", b.Html);
            b.Get(b.Url.PathAndQuery);
            Assert.Contains("<td>TST4</td><td>Testbarnehage fire</td><td>Ny vei</td>", b.Html);
            // Row is looked up again, since the reload rendered the table anew.
            Click(b, Row(b, "TST4") + "lnkDelete");
            Assert.Contains("Verdi slettet", b.Html);
            b.Get(b.Url.PathAndQuery);
            Assert.DoesNotContain(">TST4<", b.Html);

            // In a custom order the values after a deleted one move up.
            b.Get(T2);
            b.Get(Skole);
            Create(b, SkoleKey, "SKD1", "Slettes skole");
            Create(b, SkoleKey, "SKD2", "Blir skole");
            Click(b, Row(b, "SKD1") + "lnkDelete");
            b.Get(Skole);
            string[] rows = Sequence(b);
            Assert.Equal(rows.Length - 1 + ":SKD2", rows.Last());
            Assert.Equal(Enumerable.Range(0, rows.Length).Select(i => i.ToString()), rows.Select(r => r.Split(':')[0]));
        }

        /// <summary>
        /// Opens the child relation under one parent value. It checks that the page shows that
        /// parent's child rows and names the parent in its heading, and that the breadcrumb link
        /// returns to the parent relation.
        /// </summary>
        [Fact]
        public void NestedRelationShowsTheChildValuesOfOneParent()
        {
            Browser b = Open(T1);
            string link = Regex.Match(b.Html, "<a href='([^']*ParentKeyValueID=60000000-0000-0000-0000-000000000001[^']*)'>Rediger</a>").Groups[1].Value;
            b.Get(WebUtility.HtmlDecode(link));
            Assert.Contains("<td>AV1</td><td>Sm&#229;barn</td><td>0-3</td>", b.Html);
            Assert.Contains("Rediger feltverdi for Avdeling (Solsikken barnehage)", b.Html);
            string back = Regex.Match(b.Html, "<a href=\"([^\"]*)\">Rediger feltverdi for Barnehage &amp; SFO</a>").Groups[1].Value;
            b.Get(WebUtility.HtmlDecode(back));
            Assert.Contains("FieldRelationName=Barnehage", b.Url.Query);
            Assert.Contains(">BH001<", b.Html);
        }

        /// <summary>
        /// Copies the Barnehage values of template 1 into T2's Fritidsordning relation through the
        /// copy page.
        /// </summary>
        [Fact]
        public void SelectFieldValuesCopiesValuesFromAnotherTemplate()
        {
            Browser b = Open(T2);
            b.Get("ShowFieldRelation.aspx?FieldRelationID=50000000-0000-0000-0000-000000000004&FieldRelationCaption=Fritidsordning&FieldRelationName=Fritidsordning");
            b.Get("SelectFieldValues.aspx?FieldRelationCaption=Fritidsordning");
            // The template dropdown value is "templateID|subscriptionID". Choosing, clearing and
            // choosing again must leave the relation dropdown enabled.
            b.PostBack(b.Name("ddlTemplate"), "", b.Name("ddlTemplate"), "30000000-0000-0000-0000-000000000001|40000000-0000-0000-0000-000000000001");
            b.PostBack(b.Name("ddlTemplate"), "", b.Name("ddlTemplate"), "");
            b.PostBack(b.Name("ddlTemplate"), "", b.Name("ddlTemplate"), "30000000-0000-0000-0000-000000000001|40000000-0000-0000-0000-000000000001");
            Assert.DoesNotContain("aspNetDisabled", Regex.Match(b.Html, "<select[^>]*ddlFieldRelation[^>]*>").Value);
            b.PostBack(b.Name("ddlFieldRelation"), "", b.Name("ddlFieldRelation"), "Barnehage");
            Assert.Contains(">Solsikken barnehage<", b.Html);
            // The import returns to the target relation page, and after a reload the copied row is
            // there.
            b.Post(b.Name("btnImport"));
            Assert.Contains("FieldRelationName=Fritidsordning", b.Url.Query);
            b.Get(b.Url.PathAndQuery);
            Assert.Contains("<td>BH001</td><td>Solsikken barnehage</td>", b.Html);
        }

        /// <summary>
        /// Opened from a nested child relation, the copy page imports into that child under the
        /// same parent.
        /// </summary>
        [Fact]
        public void SelectFieldValuesCopiesIntoTheNestedRelationItWasOpenedFrom()
        {
            Browser b = Open(T1);
            b.Get(WebUtility.HtmlDecode(Regex.Match(b.Html, "<a href='([^']*ParentKeyValueID=60000000-0000-0000-0000-000000000001[^']*)'>Rediger</a>").Groups[1].Value));
            // The lnkUseExisting link on the child page opens the copy page for that nested
            // relation.
            b.Get(WebUtility.HtmlDecode(Regex.Match(b.Html, "lnkUseExisting\" href=\"([^\"]*)\"").Groups[1].Value));
            b.PostBack(b.Name("ddlTemplate"), "", b.Name("ddlTemplate"), "30000000-0000-0000-0000-000000000002|40000000-0000-0000-0000-000000000002");
            b.PostBack(b.Name("ddlFieldRelation"), "", b.Name("ddlFieldRelation"), "Skole");
            b.Post(b.Name("btnImport"));
            b.Get(b.Url.PathAndQuery);
            Assert.Contains("Rediger feltverdi for Avdeling (Solsikken barnehage)", b.Html);
            Assert.Contains("<td>SK1</td><td>Nordby skole</td>", b.Html);
        }

        [Fact]
        public void XmlImportFetchesValuesAndKeepsSources()
        {
            // Writes two source files into the site's web folder: a plain one with two items and a
            // namespaced one with one item.
            File.WriteAllText(Path.Combine(site.RunDir, "web", "fr-import.xml"),
                "<barnehager><barnehage id='XT1'><navn>Xml en</navn><adresse>Xvei 1</adresse></barnehage>" +
                "<barnehage id='XT2'><navn>Xml to</navn><adresse>Xvei 2</adresse></barnehage></barnehager>");
            File.WriteAllText(Path.Combine(site.RunDir, "web", "fr-import-ns.xml"),
                "<b:barnehager xmlns:b='urn:barnehager'><b:barnehage id='XN1'><b:navn>Xml ns</b:navn><b:adresse>Nsvei 1</b:adresse></b:barnehage></b:barnehager>");
            Browser b = Open(T1);
            b.Get("FieldRelationFetchXml.aspx?FieldRelationCaption=Barnehage");
            // The stored source lacks Adresse: its Telefon XPath stands in the Telefon column.
            Assert.Contains("<td>Barnehageregister</td><td>/barnehager/barnehage</td><td>@id</td><td>navn</td><td></td><td>telefon</td><td>http://register.example/barnehager.xml</td>", b.Html);
            string import = Target(b, "[Hent verdier fra XML dokument]"), save = Target(b, "[Lagre XML dokument som kilde]");
            // Builds the import/save form: source name, URL and item XPath, then key and caption
            // XPaths relative to each item, and one XPath per extra column.
            System.Func<string, string, string, string[]> form = (name, url, item) => new[] {
                b.Name("adaptername"), name, b.Name("xmlsource"), url, b.Name("xpathitem"), item,
                b.Name("xpathkeyfieldvalue"), "@id", b.Name("xpathkeyfieldcaption"), "navn", b.Name("Adresse"), "adresse", b.Name("Telefon"), "telefon" };

            // An address that does not exist fails to open. So does a plain file path to the same
            // file that later loads through the base URL.
            b.PostBack(import, "", form("Testkilde", site.BaseUrl + "finnes-ikke.xml", "/barnehager/barnehage"));
            Assert.Contains("Kunne ikke åpne XML dokument", b.Html);
            b.PostBack(import, "", form("Testkilde", Path.Combine(site.RunDir, "web", "fr-import.xml"), "/barnehager/barnehage"));
            Assert.Contains("Kunne ikke åpne XML dokument", b.Html);
            // The namespaced file needs the prefix mapping in xmlnamespaces, and the caption and
            // Adresse fields are sent again with prefixed XPaths.
            b.PostBack(import, "", form("Testkilde", site.BaseUrl + "fr-import-ns.xml", "/b:barnehager/b:barnehage").Concat(new[] {
                b.Name("xmlnamespaces"), "b=urn:barnehager", b.Name("xpathkeyfieldcaption"), "b:navn", b.Name("Adresse"), "b:adresse" }).ToArray());
            Assert.Contains("Importerte 1 objekter.", b.Html);
            // An item XPath that matches nothing gives its message instead of importing.
            b.PostBack(import, "", form("Testkilde", site.BaseUrl + "fr-import.xml", "/ingen/ting"));
            Assert.Contains("Ingen noder i dokumentet tilsvarer dette uttrykket", b.Html);
            b.PostBack(import, "", form("Testkilde", site.BaseUrl + "fr-import.xml", "/barnehager/barnehage"));
            Assert.Contains("Importerte 2 objekter.", b.Html);
            // Saves the form as a named source. A second save under the same name is refused even
            // though the URL differs.
            b.PostBack(save, "", form("Testkilde", site.BaseUrl + "fr-import.xml", "/barnehager/barnehage"));
            Assert.Contains("XML kilde lagret.", b.Html);
            b.PostBack(save, "", form("Testkilde", site.BaseUrl + "fr-import.xml?igjen", "/barnehager/barnehage"));
            Assert.Contains("En XML kilde med dette navnet finnes allerede", b.Html);

            b.Get("FieldRelationFetchXml.aspx?FieldRelationCaption=Barnehage");
            string row = Row(b, "Testkilde");
            Click(b, row + "lnkEdit");
            // Renames the source through the row's ___name box.
            Click(b, row + "lnkSave", row + "___name", "Testkilde endret");
            b.Get("FieldRelationFetchXml.aspx?FieldRelationCaption=Barnehage");
            Assert.Contains("<td>Testkilde endret</td>", b.Html);
            Click(b, Row(b, "Testkilde endret") + "lnkDelete");
            b.Get("FieldRelationFetchXml.aspx?FieldRelationCaption=Barnehage");
            Assert.DoesNotContain("Testkilde", b.Html);

            // The imported rows remain in the relation after the source has been deleted.
            b.Get(T1);
            Assert.Contains("<td>XT1</td><td>Xml en</td><td>Xvei 1</td>", b.Html);
        }
    }
}

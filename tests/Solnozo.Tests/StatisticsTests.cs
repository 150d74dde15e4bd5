/*
 * Logs into the shared admin site as one municipality user, posts search criteria on Search.aspx
 * and reads both result grids back out of the HTML as semicolon-joined rows. Expected values come
 * either from the seed data file or from fixed rows, with submission times passed through Local so
 * they match what the page renders. The tests cover the opening defaults, per-template counts,
 * filtering by status and by reference number, and validation that keeps earlier results. They
 * also cover a large padded post and CSV export of both grids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Solnozo.Tests
{
    /// <summary>Statistics search with CSV export, checked against the seed's submitted instances.</summary>
    [Collection("admin")]
    public class StatisticsTests
    {
        /// <summary>
        /// T1 is the template whose rows show as Søknad om barnehageplass, and T3 is the one listed
        /// right after [Alle] as Byggesøknad.
        /// </summary>
        private const string T1 = "30000000-0000-0000-0000-000000000001", T3 = "30000000-0000-0000-0000-000000000003";
        private const string All = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Dates are typed and compared in Norwegian short format, dd.MM.yyyy, which is the format
        /// the page's validation message asks for.
        /// </summary>
        private static readonly CultureInfo nb = new CultureInfo("nb-NO");
        private readonly AdminSite site;

        public StatisticsTests(AdminSite site)
        {
            this.site = site;
        }

        private Browser Search()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            b.Get("Search.aspx");
            return b;
        }

        private static string Post(Browser b, string templateID, string from, string to, string referenceNumber = "", bool received = true)
        {
            // When received is false, the Mottatt checkbox is posted empty, so only the other
            // statuses stay selected. Every field is sent on each call, so each post is a complete
            // search.
            return b.Post(b.Name("btnRefresh"), b.Name("listTemplates"), templateID, b.Name("txtFromDate"), from, b.Name("txtToDate"), to,
                b.Name("txtReferenceNumber"), referenceNumber, b.Name("cblStatus$0"), received ? "Mottatt" : "");
        }

        /// <summary>The grid's rows as "cell;cell;…" (header and footer included), or null when it is not shown.</summary>
        private static List<string> Rows(string html, string grid)
        {
            // The non-greedy match stops at the first </table> after the grid's id. A missing grid
            // returns null, which the reference-number test uses to prove the count grid is
            // hidden. Inner tags are stripped and entities decoded, so Bygges&#248;knad compares
            // as Byggesøknad.
            Match table = Regex.Match(html, "id=\"ctl00_Main_" + grid + "\".*?</table>", RegexOptions.Singleline);
            if (!table.Success) return null;
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => string.Join(";", Regex.Matches(r.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline).Cast<Match>()
                    .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()))).ToList();
        }

        private static string Local(string seedTime)
        {
            // Seed times carry a UTC offset. Converting them to local time and formatting with
            // nb-NO reproduces the grid's text, so the assertions hold in any time zone.
            return DateTimeOffset.Parse(seedTime, CultureInfo.InvariantCulture).LocalDateTime.ToString(nb);
        }

        [Fact]
        public void OpeningShowsLastMonthForAllTemplates()
        {
            Browser b = Search();
            // If today is in month M, from is day 1 of M−1 and to is the day before day 1 of M,
            // which covers the whole previous month.
            DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string from = month.AddMonths(-1).ToString("d", nb), to = month.AddDays(-1).ToString("d", nb);
            Assert.Matches("<option selected=\"selected\" value=\"" + All + "\">\\[Alle\\]</option>\\s*<option value=\"" + T3 + "\">Bygges&#248;knad", b.Html);
            Assert.Equal(2, Regex.Matches(b.Html, "cblStatus\\$\\d\" checked=\"checked\"").Count);
            Assert.Contains("value=\"" + from + "\" name=\"ctl00$Main$SearchCriteria1$txtFromDate\"", b.Html);
            Assert.Contains("value=\"" + to + "\" name=\"ctl00$Main$SearchCriteria1$txtToDate\"", b.Html);
            Assert.Contains("Viser mottatte og avbrutte søknader i perioden fra og med " + from + " til og med " + to + " for alle skjermdialoger.", WebUtility.HtmlDecode(b.Html));

            XNamespace ns = "http://edocument.example/eDocumentDataSet.xsd";
            // The expected count comes from the seed file: instances from the given consumer ID
            // whose date falls from the first of last month up to, but not including, the first of
            // this month. It is compared with the grid rows that carry an instance_ class.
            int expected = XDocument.Load(site.DataFile).Root.Elements(ns + "SubmittedInstance").Count(i =>
                (string)i.Element(ns + "SubmittedByConsumerID") == "10000000-0000-0000-0000-000000000001"
                && ((DateTime)i.Element(ns + "SubmittedOn")).Date >= month.AddMonths(-1) && ((DateTime)i.Element(ns + "SubmittedOn")).Date < month);
            Assert.Equal(expected, Regex.Matches(Regex.Match(b.Html, "gridInstances.*?</table>", RegexOptions.Singleline).Value, "class=\"instance_").Count);
        }

        [Fact]
        public void SearchCountsAndListsTheStoresInstances()
        {
            Browser b = Search();
            Post(b, T1, "01.10.2026", "30.11.2026");
            // T1 over two months has 4 received and 2 aborted instances, for a total of 6. The
            // footer repeats these sums because only one template is listed.
            Assert.Equal(new[] { "Skjermdialog;FormID;Mottatt;Overføring avbrutt;Totalt antall utfylt",
                "Søknad om barnehageplass;BH-01;4;2;6", "Totalt:;;4;2;6" }, Rows(b.Html, "SearchTemplateResult1_gridCountPerTemplate"));
            Assert.Equal(new[] { "Referansenummer;Innsendt dato;Prosess kjørt", "BHOKTA;" + Local("2026-10-07T10:00:00+00:00") + ";True",
                "BHOKTB;" + Local("2026-10-19T11:20:00+00:00") + ";False", "BHNOVA;" + Local("2026-11-03T09:15:00+00:00") + ";True",
                "BHNOVB;" + Local("2026-11-10T13:40:00+00:00") + ";True", "BHNOVC;" + Local("2026-11-21T08:05:00+00:00") + ";True",
                "BHNOVD;" + Local("2026-11-28T19:30:00+00:00") + ";False" }, Rows(b.Html, "SearchInstanceResult1_gridInstances"));
            // BHOKTB and BHNOVD, the two rows whose process did not run, carry the missing and
            // aborted classes. They reappear in the not-received search below.
            Assert.Matches("class=\"instance_missing\">\\s*<td>BHOKTB<", b.Html);
            Assert.Matches("class=\"instance_aborted\">\\s*<td>BHNOVD<", b.Html);

            // All templates, only the aborted or missing ones: template and form ID shown.
            Post(b, All, "01.01.2025", "30.11.2026", received: false);
            // With all templates selected, the count grid lists each template that has
            // not-received rows, and Byggesøknad shows an empty FormID. The instance grid gains
            // the Skjermdialog and FormID columns it does not have for a single template.
            Assert.Equal(new[] { "Skjermdialog;FormID;Mottatt;Overføring avbrutt;Totalt antall utfylt", "Byggesøknad;;0;1;1",
                "Melding om skolebytte;SK-02;0;1;1", "Søknad om barnehageplass;BH-01;0;2;2", "Totalt:;;0;4;4" }, Rows(b.Html, "SearchTemplateResult1_gridCountPerTemplate"));
            Assert.Equal(new[] { "Referansenummer;Skjermdialog;FormID;Innsendt dato;Prosess kjørt",
                "BYMARA;Byggesøknad;;" + Local("2025-03-14T15:00:00+00:00") + ";False",
                "BHOKTB;Søknad om barnehageplass;BH-01;" + Local("2026-10-19T11:20:00+00:00") + ";False",
                "SKNOVB;Melding om skolebytte;SK-02;" + Local("2026-11-18T16:10:00+00:00") + ";False",
                "BHNOVD;Søknad om barnehageplass;BH-01;" + Local("2026-11-28T19:30:00+00:00") + ";False" }, Rows(b.Html, "SearchInstanceResult1_gridInstances"));
        }

        [Fact]
        public void SearchBiggerThanNginxBodyBufferIsAnswered()
        {
            // nginx writes a body over 16 KB (such as a large view state) to a file in the run folder.
            Browser b = Search();
            // The padding field adds 20000 characters, which pushes the body past 16 KB; the
            // footer must still equal that of the same T1 search without padding.
            b.Post(b.Name("btnRefresh"), b.Name("listTemplates"), T1, b.Name("txtFromDate"), "01.10.2026", b.Name("txtToDate"), "30.11.2026", "padding", new string('x', 20000));
            Assert.Equal(HttpStatusCode.OK, b.Status);
            Assert.Equal("Totalt:;;4;2;6", Rows(b.Html, "SearchTemplateResult1_gridCountPerTemplate").Last());
        }

        [Fact]
        public void ReferenceNumberShowsOnlyThatInstance()
        {
            Browser b = site.NewBrowser();
            b.LogIn("kommune1", "passord1");
            b.Get("Search.aspx?referenceNumber=BHOKTB");
            // A reference number on its own hides the count grid, and two rows means the header
            // plus the single matching instance.
            Assert.Null(Rows(b.Html, "SearchTemplateResult1_gridCountPerTemplate"));
            Assert.Equal(2, Rows(b.Html, "SearchInstanceResult1_gridInstances").Count);
            Assert.StartsWith("BHOKTB;Søknad om barnehageplass;BH-01;", Rows(b.Html, "SearchInstanceResult1_gridInstances")[1]);
            Assert.Contains("Viser søknad med referanseID 'BHOKTB' i perioden", WebUtility.HtmlDecode(b.Html));

            b = Search();
            Post(b, All, "01.01.2026", "30.11.2026", "SKNOVB");
            Assert.Null(Rows(b.Html, "SearchTemplateResult1_gridCountPerTemplate"));
            Assert.Equal(2, Rows(b.Html, "SearchInstanceResult1_gridInstances").Count);
            Assert.StartsWith("SKNOVB;Melding om skolebytte;SK-02;", Rows(b.Html, "SearchInstanceResult1_gridInstances")[1]);
            Assert.Contains("Viser søknad med referanseID 'SKNOVB' i perioden fra og med 01.01.2026 til og med 30.11.2026", WebUtility.HtmlDecode(b.Html));
        }

        [Fact]
        public void WrongInputGivesItsMessageAndNoSearch()
        {
            Browser b = Search();
            Post(b, All, "01.01.2025", "30.11.2026");
            List<string> before = Rows(b.Html, "SearchInstanceResult1_gridInstances");
            // The 12 rows are the header and 11 instances. Each bad input below must leave the
            // same reference numbers in the grid, which proves no new search replaced them even
            // though T3 is posted.
            Assert.Equal(12, before.Count);
            string tomorrow = DateTime.Today.AddDays(1).ToString("d", nb);
            // 32.01 and 31.11 are not calendar dates, the third pair is reversed, tomorrow lies
            // past today, and ABCDEFG has seven letters.
            foreach (string[] c in new[] {
                new[] { "32.01.2026", "30.11.2026", "", "Ugyldig format. Oppgis med DD.MM.YYYY" },
                new[] { "01.01.2026", "31.11.2026", "", "Ugyldig format. Oppgis med DD.MM.YYYY" },
                new[] { "01.12.2026", "01.11.2026", "", "Til dato kan ikke være større enn fra dato" },
                new[] { "01.01.2026", tomorrow, "", "Til dato kan ikke være større enn dagens dato." },
                new[] { "01.01.2026", "30.11.2026", "ABCDEFG", "Referansenummer må bestå av 6 bokstaver." } })
            {
                Post(b, T3, c[0], c[1], c[2]);
                Assert.Contains(c[3], b.Html);
                Assert.Equal(before.Select(r => r.Split(';')[0]), Rows(b.Html, "SearchInstanceResult1_gridInstances").Select(r => r.Split(';')[0]));
            }
        }

        [Fact]
        public void CsvLinksGiveTheSameRows()
        {
            Browser b = Search();
            Post(b, All, "01.10.2026", "30.11.2026");
            // PostBack fires the grid's CSV link, and its answer replaces the page held by the
            // browser.
            b.PostBack("ctl00$Main$SearchTemplateResult1$lnkCsv", "");
            Assert.StartsWith("text/csv", b.ContentType);
            // The body is ISO-8859-1: read as UTF-8, its ø is not a character.
            Assert.Equal("Skjermdialog;FormID;Mottatt;Overf\uFFFDring avbrutt;Totalt antall utfylt\nBygges\uFFFDknad;;1;0;1\n"
                + "Melding om skolebytte;SK-02;1;1;2\nS\uFFFDknad om barnehageplass;BH-01;4;2;6\n", b.Html);

            // The browser now holds the CSV, so the search page is loaded again before the next
            // post.
            b.Get("Search.aspx");
            Post(b, T1, "01.10.2026", "31.10.2026");
            b.PostBack("ctl00$Main$SearchInstanceResult1$lnkCsv", "");
            // Unlike the grid, the CSV has no Totalt row and writes the booleans in lower case.
            Assert.Equal("Referansenummer;Innsendt dato;Prosess kj\uFFFDrt\nBHOKTA;" + Local("2026-10-07T10:00:00+00:00") + ";true\n"
                + "BHOKTB;" + Local("2026-10-19T11:20:00+00:00") + ";false\n", b.Html);
        }
    }
}

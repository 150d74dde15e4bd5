/*
 * Drives the receive pipeline end to end. Each test writes an INI file into its own temporary
 * folder, feeds a UTF-8 envelope stream to DoReceiveInstance.Process, and then checks the returned
 * Result and the files that appear under that folder. Settings substitutes the DIR placeholder so
 * every configured path points into the folder, and Dispose deletes the folder recursively after
 * each test. The last two tests host the same handler through StartedSite and exercise it over
 * HTTP, covering filing, the status page, the updater and error codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Nini.Config;
using Solnozo.ReceiveData;
using Xunit;

namespace Solnozo.Tests
{
    public class ReceiveDataTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance gives each test its own folder, because xUnit builds a new
        /// class instance for every test; the parallel test relies on this to keep its 4000 files
        /// apart from other tests.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "solnozo-receive-" + Guid.NewGuid().ToString("N"));

        public ReceiveDataTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private IniConfigSource Settings(string ini)
        {
            string path = Path.Combine(dir, "Settings.ini");
            // Replacing DIR keeps the INI text fixed while every path lands in the temporary
            // folder. Each call overwrites the same Settings.ini, so a test that needs two
            // different settings files writes them itself.
            File.WriteAllText(path, ini.Replace("DIR", dir));
            return new IniConfigSource(path);
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static string Envelope(string attributes, string xml, string rest = "")
        {
            // XMLDATA carries the form XML unencoded, while rest supplies sibling elements such as
            // PDFDATA or ATTACHMENTS, which the tests fill with Base64 text.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Respons " + attributes + "><XMLDATA>" + xml + "</XMLDATA>" + rest + "</Respons>";
        }

        private static Result Process(string envelope, IniConfigSource settings)
        {
            return new DoReceiveInstance().Process(new MemoryStream(Encoding.UTF8.GetBytes(envelope)), settings);
        }

        private string Read(params string[] path)
        {
            // The parts are joined under the test folder, so Read("s", "x.txt") reads dir/s/x.txt.
            return File.ReadAllText(Path.Combine(dir, Path.Combine(path)));
        }

        [Fact]
        public void FormIdEnvelopeIsFiledWithItsPartsAndAttachmentLinks()
        {
            // Naming example: FormID Byggesak, ReferenceNumber ABCDEF and FileName sak1 give
            // Byggesak-ABCDEF-sak1, and the XML gets the Imported file extension imp. Attachments
            // get the prefix V_ABCDEF_ and go to Vedlegg path rather than to the form's folder.
            IniConfigSource settings = Settings(@"
[Config]
[Default]
Soknader path = DIR/soknader
[Byggesak]
Vedlegg path = DIR/vedlegg
Vedlegg link path = \\server\vedlegg
Vedlegg link xpath = /skjema/vedlegg/fil
Filnavn syntax = {FormIdentifikator}-{ReferenceNumber}-{FileName}
Filnavnprefix syntax = V_{ReferenceNumber}_
Imported file = imp
");
            string envelope = Envelope("FormID=\"Byggesak\" ReferenceNumber=\"ABCDEF\" FileName=\"sak1\"",
                "<skjema><vedlegg><fil/><fil/></vedlegg></skjema>",
                "<PDFDATA>" + Base64("%PDF") + "</PDFDATA><HTMLDATA>" + Base64("<p>hei</p>") + "</HTMLDATA><AGRESSORECORD>" + Base64("AGR;1") + "</AGRESSORECORD>"
                + "<ATTACHMENTS><ATTACHMENT FileName=\"tegning\" FileExtension=\"txt\">" + Base64("T") + "</ATTACHMENT>"
                + "<ATTACHMENT FileName=\"kart\" FileExtension=\"png\">" + Base64("K") + "</ATTACHMENT></ATTACHMENTS>");

            Result result = Process(envelope, settings);

            Assert.True(result.IsSuccess, result.Exception == null ? "" : result.Exception.ToString());
            // Six files are expected: the XML, PDF, HTML and AGRESSORECORD files plus the two
            // attachments.
            Assert.Equal(6, result.PersistResult.Count);
            string xml = Read("soknader", "Byggesak", "Byggesak-ABCDEF-sak1.imp");
            // Each fil node found by Vedlegg link xpath is filled, in document order, with the
            // link path joined to the prefixed attachment name, so the first points at tegning.txt
            // and the second at kart.png.
            Assert.Matches(@"<fil>\\\\server\\vedlegg\\V_ABCDEF_tegning.txt</fil>\s*<fil>\\\\server\\vedlegg\\V_ABCDEF_kart.png</fil>", xml);
            Assert.Equal("%PDF", Read("soknader", "Byggesak", "Byggesak-ABCDEF-sak1.pdf"));
            Assert.Equal("<p>hei</p>", Read("soknader", "Byggesak", "Byggesak-ABCDEF-sak1.html"));
            // The AGRESSORECORD content is saved with the .txt extension, next to the other form
            // files.
            Assert.Equal("AGR;1", Read("soknader", "Byggesak", "Byggesak-ABCDEF-sak1.txt"));
            Assert.Equal("T", Read("vedlegg", "V_ABCDEF_tegning.txt"));
            Assert.Equal("K", Read("vedlegg", "V_ABCDEF_kart.png"));
        }

        [Fact]
        public void ValueMatchResolvesTypeWithNamespacesAndFollowsGotoConfig()
        {
            // Value match reads the text at Identifikator xpath, with the k prefix bound to
            // urn:klage through Xml namespaces. The trimmed value " Klage " selects the Klage
            // section. Its Goto config fills {0} with the text at /k:klage/k:sak, giving KlageA,
            // whose Soknader path is then used.
            IniConfigSource settings = Settings(@"
[Config]
Identifikator mode = Value match
Identifikator xpath = /k:klage/k:type
Xml namespaces = k=urn:klage
[Default]
Soknader path = DIR/default
[Klage]
Soknader path = DIR/klage
Goto config = Klage{0}|/k:klage/k:sak
[KlageA]
Soknader path = DIR/klageA
");
            Result result = Process(Envelope("ReferenceNumber=\"QWERTY\"", "<klage xmlns=\"urn:klage\"><type> Klage </type><sak>A</sak></klage>"), settings);

            Assert.True(result.IsSuccess, result.Exception == null ? "" : result.Exception.ToString());
            // The file is named after the first section found, Klage, not after the Goto target
            // KlageA. Without a Filnavn syntax, the name joins the identifier and the reference
            // number with an underscore.
            Assert.True(File.Exists(Path.Combine(dir, "klageA", "Klage_QWERTY.xml")));
        }

        [Fact]
        public void NodeExistsUsesTheMatchingSectionAndRejectsTwoMatchingSections()
        {
            // In Node exists mode each section's own Identifikator xpath is tested against the
            // form. Klage needs no Soknader path because the test only expects it to match, never
            // to file.
            IniConfigSource settings = Settings(@"
[Config]
Identifikator mode = Node exists
[Default]
Soknader path = DIR/default
[Tilskudd]
Identifikator xpath = /soknadOmTilskudd
Soknader path = DIR/tilskudd
[Klage]
Identifikator xpath = //klage
");
            Assert.True(Process(Envelope("ReferenceNumber=\"AAAAAA\"", "<soknadOmTilskudd/>"), settings).IsSuccess);
            Assert.True(File.Exists(Path.Combine(dir, "tilskudd", "Tilskudd_AAAAAA.xml")));

            // This form matches both /soknadOmTilskudd and //klage, so the envelope fails instead
            // of one of the two sections being picked.
            Result result = Process(Envelope("ReferenceNumber=\"BBBBBB\"", "<soknadOmTilskudd><klage/></soknadOmTilskudd>"), settings);
            Assert.False(result.IsSuccess);
            Assert.Contains("Several config sections match", result.Exception.Message);
        }

        [Fact]
        public void ConcurrentEnvelopesAreFiledWithTheirOwnSettings()
        {
            string[] ini = { Path.Combine(dir, "en.ini"), Path.Combine(dir, "to.ini") };
            File.WriteAllText(ini[0], "[Config]\n[Default]\nSoknader path = " + dir + "/en\n");
            File.WriteAllText(ini[1], "[Config]\n[Default]\nSoknader path = " + dir + "/to\n");
            // Even i uses en.ini and odd i uses to.ini, so R7 must land at to/Sak_R7.xml. With
            // 4000 parallel calls, any settings state shared between calls would likely send some
            // file to the wrong folder.
            System.Threading.Tasks.Parallel.For(0, 4000, i =>
                { var r = Process(Envelope("FormID=\"Sak\" ReferenceNumber=\"R" + i + "\"", "<a/>"), new IniConfigSource(ini[i % 2])); Assert.True(r.IsSuccess, r.Exception == null ? "" : r.Exception.ToString()); });
            for (int i = 0; i < 4000; i++)
                Assert.True(File.Exists(Path.Combine(dir, i % 2 == 0 ? "en" : "to", "Sak_R" + i + ".xml")), "R" + i);
        }

        [Fact]
        public void EncryptedAttachmentIsWrittenDecryptedWithTheGeneratedKey()
        {
            // The answer splits on spaces into OK, then a Base64 CSP key blob, then the key name
            // that GetStatus and the envelope refer to.
            string[] answer = Crypto.GenerateKeys().Split(' ');
            Assert.Equal("OK", answer[0]);
            Assert.StartsWith("OK - '" + answer[2] + "'", Crypto.GetStatus(answer[2]));
            Assert.StartsWith("Failed - 'no-such-key'", Crypto.GetStatus("no-such-key"));

            byte[] encrypted;
            // The attachment is built as the RSA-OAEP-wrapped symmetric key, followed by the
            // cipher's IV and then the encrypted body. The receiver has to split it in that order
            // and unwrap the key with the generated key pair.
            using (var rsa = new RSACryptoServiceProvider())
            using (var cipher = SymmetricAlgorithm.Create())
            {
                rsa.ImportCspBlob(Convert.FromBase64String(answer[1]));
                byte[] header = new RSAOAEPKeyExchangeFormatter(rsa).CreateKeyExchange(cipher.Key);
                byte[] data = Encoding.UTF8.GetBytes("hemmelig vedlegg");
                byte[] body = cipher.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                var all = new List<byte>(header);
                all.AddRange(cipher.IV);
                all.AddRange(body);
                encrypted = all.ToArray();
            }

            IniConfigSource settings = Settings("[Config]\n[Default]\nSoknader path = DIR/s\n");
            string envelope = Envelope("FormID=\"Sak\" ReferenceNumber=\"CRYPTO\" EncryptionMode=\"1\" EncryptionKey=\"k\" EncryptionKeyName=\"" + answer[2] + "\"",
                "<skjema/>", "<ATTACHMENTS><ATTACHMENT FileName=\"hemmelig\" FileExtension=\"txt\">" + Convert.ToBase64String(encrypted) + "</ATTACHMENT></ATTACHMENTS>");

            Result result = Process(envelope, settings);

            Assert.True(result.IsSuccess, result.Exception == null ? "" : result.Exception.ToString());
            Assert.Equal("hemmelig vedlegg", Read("s", "Sak_CRYPTO_hemmelig.txt"));
        }

        [Fact]
        public void BadEnvelopesAreAnsweredWithCode600AndADescription()
        {
            // This INI has no [Config] section. Each bad envelope must still give code 600 with a
            // message naming its fault: missing XMLDATA, PDFDATA that is not Base64,
            // EncryptionMode 2, or no FormID attribute.
            IniConfigSource settings = Settings("[Default]\nSoknader path = DIR/s\n");
            var bad = new Dictionary<string, string>
            {
                { "<Respons FormID=\"A\"><PDFDATA/></Respons>", "XMLDATA" },
                { Envelope("FormID=\"A\"", "<a/>", "<PDFDATA>@@@</PDFDATA>"), "Base-64" },
                { Envelope("FormID=\"A\" EncryptionMode=\"2\"", "<a/>"), "Unsupported EncryptionMode" },
                { Envelope("ReferenceNumber=\"A\"", "<a/>"), "Attribute FormID not found" },
            };
            foreach (var pair in bad)
            {
                Result result = Process(pair.Key, settings);
                Assert.False(result.IsSuccess);
                Assert.Equal(600, result.ErrorCode);
                Assert.Contains(pair.Value, result.Exception.Message);
            }
        }

        [Fact]
        public void StartedSiteFilesAPostShowsStatusAndRunsTheUpdater()
        {
            string ini = Path.Combine(dir, "site.ini");
            File.WriteAllText(ini, "[Config]\nUpdate cron expression = 0/1 * * * * ?\n[Default]\nSoknader path = " + dir + "/site\n");
            // StartedSite hosts the handler with SETTINGS pointing at the INI written above, and
            // the using block disposes it when the test ends.
            using (var site = new StartedSite("receive", "DoReceiveInstance.ashx", new Dictionary<string, string> { { "SETTINGS", ini } }))
            {
                // Redirects are not followed, so the 302 answer to the update request can be
                // asserted directly.
                var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                string handler = site.BaseUrl + "DoReceiveInstance.ashx";

                var posted = client.PostAsync(handler, new StringContent(Envelope("FormID=\"Web\" ReferenceNumber=\"WEBWEB\"", "<web/>"))).Result;
                Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
                Assert.True(File.Exists(Path.Combine(dir, "site", "Web_WEBWEB.xml")));
                // A Respons without XMLDATA comes back as HTTP status 600, the same code that
                // Result.ErrorCode carries in the in-process tests.
                Assert.Equal(600, (int)client.PostAsync(handler, new StringContent("<Respons FormID=\"Web\"/>")).Result.StatusCode);

                // The update cron expression starts the updater without any request; the loop
                // waits up to 100 × 100 ms for it to write update.txt in the run folder.
                string updateFile = site.RunDir + "/web/update.txt";
                for (int i = 0; i < 100 && !File.Exists(updateFile); i++) System.Threading.Thread.Sleep(100);
                Assert.Contains("No update source configured", File.ReadAllText(updateFile));

                var update = client.GetAsync(handler + "?update=1").Result;
                Assert.Equal(HttpStatusCode.Found, update.StatusCode);
                string status = client.GetStringAsync(handler).Result;
                Assert.Contains("<h3>OK</h3>", status);
                Assert.Contains("Last update message: No update source configured", status);
                // The status page reports the request size limit, 104857600 bytes (100 × 1024 ×
                // 1024), and shows configured paths masked as ****.
                Assert.Contains("MaxAllowedContentLength: 104857600 bytes", status);
                Assert.Contains("Soknader path = ****", status);
                Assert.Contains("<ok>True</ok>", client.GetStringAsync(handler + "?xml=1").Result);
                // The kommune value is echoed into the update link HTML-encoded, so the quote in
                // O'Brien becomes &#39; and cannot end the attribute.
                Assert.Contains("?kommune=O&#39;Brien?update=1'>Update now", client.GetStringAsync(handler + "?kommune=O'Brien").Result);

                // Overwriting the run folder's web/Settings.ini with a relative Soknader path
                // makes the next status request report a settings problem.
                File.WriteAllText(site.RunDir + "/web/Settings.ini", "[Default]\nSoknader path = relative/path\n");
                Assert.Contains("PROBLEM with Settings.ini", client.GetStringAsync(handler).Result);
            }
        }

        [Fact]
        public void StartedSiteAnswersAnUnknownKeyNameWithCode600()
        {
            string ini = Path.Combine(dir, "site.ini");
            File.WriteAllText(ini, "[Default]\nSoknader path = " + dir + "/site\n");
            using (var site = new StartedSite("receive", "DoReceiveInstance.ashx", new Dictionary<string, string> { { "SETTINGS", ini } }))
            {
                // No generated key has the name finnesikke, so decrypting attachment a fails. The
                // HTTP answer carries code 600, and its reason phrase names the file as FileName
                // plus FileExtension, a.txt.
                string envelope = Envelope("FormID=\"Web\" ReferenceNumber=\"KRYPTO\" EncryptionMode=\"1\" EncryptionKey=\"aGVp\" EncryptionKeyName=\"finnesikke\"",
                    "<web/>", "<ATTACHMENTS><ATTACHMENT FileName=\"a\" FileExtension=\"txt\">aGVp</ATTACHMENT></ATTACHMENTS>");
                var posted = new HttpClient().PostAsync(site.BaseUrl + "DoReceiveInstance.ashx", new StringContent(envelope)).Result;
                Assert.Equal(600, (int)posted.StatusCode);
                Assert.StartsWith("Failed to decrypt file 'a.txt'", posted.ReasonPhrase);
            }
        }
    }
}

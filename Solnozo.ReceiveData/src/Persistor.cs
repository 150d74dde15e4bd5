/*
 * Files one received envelope. It resolves the form's settings, builds the file name and the
 * attachment prefix, then writes each attachment, the form XML, and the PDF, HTML and record parts
 * when they are present. Each Write appends a PersistResult, so the list that Persist returns,
 * also kept in Results, names every file in the order it was written. A failing write throws out
 * of Persist, and the files written before it stay on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Nini.Config;

namespace Solnozo.ReceiveData
{
    /// <summary>
    /// Writes the parts of a received envelope as files into the folders that Settings.ini gives
    /// for the form's type: attachments first, so that their links can go into the form XML.
    /// </summary>
    internal sealed class Persistor
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Persistor).FullName);

        private HttpPostReceivedContent content;
        private IniConfigSource configuration;
        /// <summary>
        /// Null until Persist runs; each call to Persist replaces it with a new list.
        /// </summary>
        private IList<PersistResult> results;

        public IList<PersistResult> Results
        {
            get { return results; }
        }

        public Persistor(HttpPostReceivedContent content, IniConfigSource configuration)
        {
            this.content = content;
            this.configuration = configuration;
        }

        public IList<PersistResult> Persist()
        {
            eDocumentTemplateSettings settings = eDocumentTemplateSettingsFactory.Instance.Create(content, configuration);
            string filename = GetFilename(settings.FilnavnSyntax, settings);
            // Without a prefix syntax, each attachment is named after the form file plus an
            // underscore: for filename 12345 and attachment a.pdf, the file is 12345_a.pdf.
            string prefix = String.IsNullOrEmpty(settings.FilnavnPrefixSyntax)
                ? filename + "_" : GetFilename(settings.FilnavnPrefixSyntax, settings);

            results = new List<PersistResult>();

            if (content.Attachments != null)
            {
                // Link nodes are paired with attachments by position: the i-th node gets the i-th
                // attachment. Extra nodes keep their text, and extra attachments get no link.
                XmlNodeList links = settings.ContainsVedleggLinkXPath()
                    ? content.XmlDocument.SelectNodes(settings.VedleggLinkXPath, settings.Namespaces) : null;
                for (int i = 0; i < content.Attachments.Length; i++)
                {
                    Attachment attachment = content.Attachments[i];
                    byte[] data = attachment.Filedata;
                    // Attachments are decrypted only when the envelope marks its attachments as
                    // encrypted and the settings ask for decryption; otherwise the bytes are
                    // written as received.
                    if (content.EncryptionMode == HttpPostReceivedContent.Encrypt.Attachments && settings.Decrypt)
                    {
                        data = Crypto.Decrypt(data, attachment.Filename, content.EncryptionKeyName);
                    }
                    string name = prefix + attachment.Filename;
                    Write(FileType.Attachment, settings.VedleggPath, name, data);

                    if (links != null && i < links.Count)
                    {
                        // The link is VedleggLinkPath and the written name joined with no
                        // separator, so VedleggLinkPath needs its own trailing separator.
                        links[i].InnerText = settings.VedleggLinkPath + name;
                    }
                }
            }

            using (MemoryStream xml = new MemoryStream())
            {
                content.XmlDocument.Save(xml);
                // The extension comes from settings.ImportedFile: filename 12345 with ImportedFile
                // xml gives 12345.xml.
                Write(FileType.Xml, settings.SoknaderPath, filename + "." + settings.ImportedFile, xml.ToArray());
            }

            if (content.PdfBinary != null)
            {
                Write(FileType.Pdf, settings.SoknaderPath, filename + ".pdf", content.PdfBinary);
            }

            if (content.HtmlText != null)
            {
                // The text parts are written as UTF-8 bytes.
                Write(FileType.Html, settings.SoknaderPath, filename + ".html", Encoding.UTF8.GetBytes(content.HtmlText));
            }

            if (content.AgressoRecord != null)
            {
                Write(FileType.AgressoRecord, settings.SoknaderPath, filename + ".txt", Encoding.UTF8.GetBytes(content.AgressoRecord));
            }

            return results;
        }

        /// <summary>
        /// Replaces each {Token} of the syntax: {FormIdentifikator} with the resolved type, any other
        /// with the envelope's Respons attribute of that name ({ReferenceNumber}, {FileName}, ...).
        /// </summary>
        private string GetFilename(string syntax, eDocumentTemplateSettings settings)
        {
            // Example: the syntax {FormIdentifikator}_{ReferenceNumber}, with type S01 and a
            // Respons attribute ReferenceNumber="77", gives S01_77. A token with no matching
            // attribute becomes empty, so {Missing}_x gives _x.
            return Regex.Replace(syntax, @"\{(\w+)\}", match =>
            {
                string token = match.Groups[1].Value;
                if (token == "FormIdentifikator")
                {
                    return settings.IdentifikatorType;
                }
                // The pattern \w+ limits the token to letters, digits and underscores before it
                // goes into the XPath. The first Respons element with that attribute, anywhere in
                // the inner XML, supplies the value.
                XmlNode attribute = content.InnerContentXmlDocument.SelectSingleNode("//Respons/@" + token);
                return attribute != null ? attribute.Value : string.Empty;
            });
        }

        private void Write(FileType fileType, string path, string filename, byte[] data)
        {
            // Folder and name are joined by plain concatenation, so each configured folder must
            // end with a separator. An existing file of that name is overwritten.
            File.WriteAllBytes(path + filename, data);
            log.Debug(String.Format("Wrote {0} bytes to {1}{2}", data.Length, path, filename));

            // The result is recorded only after the write has succeeded.
            PersistResult result = new PersistResult();
            result.FileType = fileType;
            result.Filepath = path;
            result.Filename = filename;
            results.Add(result);
        }
    }
}

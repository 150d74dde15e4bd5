/*
 * Parses a posted XML envelope into the parts the receiver works with: the data document under
 * //XMLDATA, optional base64 PDF, HTML and AGRESSORECORD payloads, attachments, and attributes of
 * //Respons for file name, template, reference number and encryption. LoadContent parses the
 * stream once into innerContentXmlDocument, then runs the other loaders in a fixed order. Each
 * loader queries that parsed envelope by XPath and fills one field. The properties only expose
 * those fields, so they stay null until LoadContent has run, and also for any optional part the
 * envelope lacks.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;

namespace Solnozo.ReceiveData
{
    internal sealed class HttpPostReceivedContent
    {
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(HttpPostReceivedContent).FullName);

        public enum Encrypt
        {
            Nothing = 0,
            Attachments = 1
        }

        /// <summary>
        /// Set by LoadContent and read by LoadInnerContentXmlDocument; reset to null when any
        /// loader throws.
        /// </summary>
        private Stream stream;
        private XmlDocument innerContentXmlDocument;
        private XmlDocument xmlDocument;
        private byte[] pdfBinary;
		private string _htmlText;
        private string _agressoRecord;
        private Attachment[] attachments;
        private string filenameID;
        private string _templateName;
        private string _referenceNumber;

        /// <summary>
        /// Stays Nothing, the enum's default, when the EncryptionMode attribute is absent or empty;
        /// the key and key name are read only when the mode is 1.
        /// </summary>
        public Encrypt EncryptionMode { get; private set; }
        public string EncryptionKey { get; private set; }
        public string EncryptionKeyName { get; private set; }

		public XmlDocument XmlDocument
		{
			get
			{
				return xmlDocument;
			}
		}

        public XmlDocument InnerContentXmlDocument
		{
			get
			{
				return innerContentXmlDocument;
			}
		}

		public byte[] PdfBinary
		{
			get
			{
				return pdfBinary;
			}
		}

		public string HtmlText
		{
			get
			{
				return _htmlText;
			}
		}

        public string AgressoRecord {
            get {
                return _agressoRecord;
            }
        }

        public Attachment[] Attachments
        {
            get
            {
                return attachments;
            }
        }

        public string FileNameID
        {
            get
            {
                return filenameID;
            }
        }

        public string TemplateName {
            get {
                return this._templateName;
            }
        }

        public string ReferenceNumber {
            get {
                return this._referenceNumber;
            }
        }

        /// <summary>
        /// Leaves every field null; LoadContent must run before the properties return anything.
        /// </summary>
        internal HttpPostReceivedContent()
		{
		}

        /// <summary>
        /// Reading Stream.Length requires a stream that supports it, such as a seekable one; a null
        /// stream or an empty stream is rejected before any parsing.
        /// </summary>
        public void LoadContent(Stream innerContent)
		{
            //Check preconditions
            if (innerContent == null)
			{
                throw new ArgumentNullException("Argument innerContent cannot be null");
			}

            this.stream = innerContent;

            if (this.stream.Length == 0) 
			{
                throw new ArgumentException("HttpPostReceivedContent expects a stream with some content (stream.Length was 0).");
			}

            try
            {
                // The envelope must be parsed first because every later loader queries
                // innerContentXmlDocument. LoadXmlDocument throws when //XMLDATA is missing or
                // empty. The PDF, HTML, AGRESSORECORD and attachment loaders leave their field
                // null when their node is absent.
                this.LoadInnerContentXmlDocument();
                this.LoadMeta();
                this.LoadXmlDocument();
                this.LoadPdfBinary();
                this.LoadHtmlText();
                this.LoadAgressoRecord();
                this.LoadAttachments();                
            }
            catch
            {
                // Only the stream reference is dropped here; fields filled by loaders that already
                // succeeded keep their values, and the failing loader clears its own field before
                // rethrowing.
                this.stream = null;
                throw;
            }            
        }

        private void LoadMeta()
        {
            try
            {
                // The //Respons path matches that element at any depth; each absent attribute
                // leaves its field unchanged.
                XmlNode metaNode = innerContentXmlDocument.SelectSingleNode("//Respons/@FileName");
                if (metaNode != null)
                {
                    this.filenameID = metaNode.Value;
                }

                metaNode = innerContentXmlDocument.SelectSingleNode("//Respons/@TemplateName");
                if (metaNode != null)
                {
                    this._templateName = metaNode.Value;
                }

                metaNode = innerContentXmlDocument.SelectSingleNode("//Respons/@ReferenceNumber");
                if (metaNode != null)
                {
                    this._referenceNumber = metaNode.Value;
                }

                metaNode = innerContentXmlDocument.SelectSingleNode("//Respons/@EncryptionMode");
                // Example: EncryptionMode="1" with EncryptionKey and EncryptionKeyName present
                // gives Attachments; "0" gives Nothing; "2" or "abc" throws ArgumentException. An
                // empty attribute is skipped and the mode is left as it was.
                if (metaNode != null) {
                    string encMode = metaNode.InnerText;
                    if (!string.IsNullOrEmpty(encMode)) {
                        int encrMode;
                        bool parsed = int.TryParse(encMode, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out encrMode);
                        if (!parsed) throw new ArgumentException("Failed to parse value of //Respons/@EncryptionMode: " + encMode);
                        if (encrMode == 0) this.EncryptionMode = Encrypt.Nothing;
                        else if (encrMode == 1) {
                            this.EncryptionMode = Encrypt.Attachments;

                            metaNode = innerContentXmlDocument.SelectSingleNode("//Respons/@EncryptionKey");
                            if (metaNode != null) this.EncryptionKey = metaNode.InnerText;

                            metaNode = innerContentXmlDocument.SelectSingleNode("//Respons/@EncryptionKeyName");
                            if (metaNode != null) this.EncryptionKeyName = metaNode.InnerText;

                            // Both attributes are read before either is checked, so for mode 1 a
                            // missing or empty key or key name fails the whole load.
                            if (string.IsNullOrEmpty(this.EncryptionKey)) throw new ArgumentException("EncryptionMode was set to " + encMode + ", but no EncryptionKey was specified.");
                            if (string.IsNullOrEmpty(this.EncryptionKeyName)) throw new ArgumentException("EncryptionMode was set to " + encMode + ", but no EncryptionKeyId was specified.");
                        } else throw new ArgumentException("Unsupported EncryptionMode: " + encrMode);
                    } 
                } 
            }
            catch
            {
                // A failure in the metadata also clears the parsed envelope, even though it loaded
                // without error.
                this.innerContentXmlDocument = null;
                throw;
            }
        }

        //Reads the content beforehand, this is the basis of all other operations
        private void LoadInnerContentXmlDocument()
        {
            try
            {
                this.innerContentXmlDocument = new XmlDocument();
                // No resolver: a DOCTYPE's external DTD or entities are never fetched.
                this.innerContentXmlDocument.XmlResolver = null;
                this.innerContentXmlDocument.Load(stream);
            }
            catch
            {
                // Clearing the field here means no loader after this one can see a partly built
                // envelope.
                this.innerContentXmlDocument = null;
                throw;
            }            
        }
        
        private void LoadXmlDocument()
        {
            try
            {
                //Look for //XMLDATA in the upstream xml
                //This is where the data must be placed to populate the resulting document                
                XmlNode metaNode = innerContentXmlDocument.SelectSingleNode("//XMLDATA");
                //If the element isn't present, we can't do anything. Throw error.
                if (metaNode == null)
                {
                    throw new Exception("No node found with name //XMLDATA");
                }

                // FirstChild counts any child node, so text-only content passes this check;
                // LoadXml then rejects it unless it is a single well-formed element.
                if (metaNode.FirstChild == null)
                {
                    throw new Exception("Node with name //XMLDATA was found, but containd no nodes.");
                }

                //Convert the node content to a xml document
                this.xmlDocument = new XmlDocument();
                // InnerXml re-serializes the children, so they must form exactly one root element;
                // two sibling elements under XMLDATA make LoadXml throw.
                this.xmlDocument.LoadXml(metaNode.InnerXml);

                //If there is no XMLDeclaration in the created xml document, we'll add it. (The one in the posted envelope).
                if (!(this.xmlDocument.FirstChild is XmlDeclaration))
                {
                    // Copies the envelope's declaration only if it is the envelope's first node;
                    // otherwise the cast yields null and the data document keeps no declaration.
                    XmlDeclaration xmldecl = this.xmlDocument.ImportNode(this.innerContentXmlDocument.FirstChild, false) as XmlDeclaration;
                    if (xmldecl != null)
                    {
                        this.xmlDocument.InsertBefore(xmldecl, this.xmlDocument.FirstChild);
                    }
                }            
            }
            catch
            {
                this.xmlDocument = null;
                throw;
            }
        }

        private void LoadPdfBinary()
        {
            try
            {
                log.Debug("LoadPdfBinary() start");
                // A missing //PDFDATA leaves pdfBinary null; a node that is present must hold
                // valid base64, or FromBase64String throws and the field is cleared.
                XmlNode metaNode = innerContentXmlDocument.SelectSingleNode("//PDFDATA");

                try
                {
                    if (metaNode != null)
                    {
                        string base64Text = metaNode.InnerXml;
                        // InnerXml serves as the base64 text, so the node must hold only text;
                        // Convert ignores whitespace between the base64 characters.
                        this.pdfBinary = Convert.FromBase64String(base64Text);
                    }
                    else
                    {
                        log.Debug("No pdf node.");
                    }
                }
                catch
                {
                    this.pdfBinary = null;
                    throw;
                }
            }
            finally
            {
                log.Debug("LoadPdfBinary() end");
            }
        }

        private void LoadHtmlText()
        {
            try
            {
                log.Debug("LoadHtmlText() start");
                XmlNode htmlnode = innerContentXmlDocument.SelectSingleNode("//HTMLDATA");

                try
                {
                    if (htmlnode != null)
                    {
                        string base64Text = htmlnode.InnerXml;
                        byte[] data = Convert.FromBase64String(base64Text);
                        // The decoded bytes are read as UTF-8; invalid byte sequences become
                        // replacement characters instead of raising an error.
                        this._htmlText = System.Text.Encoding.GetEncoding("utf-8").GetString(data);
                    }
                    else
                    {
                        log.Debug("No html node.");
                    }
                }
                catch
                {
                    this._htmlText = null;
                    throw;
                }
            }
            finally
            {
                log.Debug("LoadHtmlText() end");
            }
        }

        private void LoadAgressoRecord()
        {
            try
            {
                // Uses the same base64-then-UTF-8 decoding as LoadHtmlText, but without the start
                // and end log lines.
                XmlNode agressorecord = innerContentXmlDocument.SelectSingleNode("//AGRESSORECORD");

                if (agressorecord != null)
                {
                    string base64text = agressorecord.InnerXml;
                    byte[] data = Convert.FromBase64String(base64text);
                    this._agressoRecord = System.Text.Encoding.GetEncoding("utf-8").GetString(data);
                    
                }
                else
                {
                    log.Debug("No Agresso node.");
                }
            }
            catch
            {
                this._agressoRecord = null;
                throw;
            }
        }

        private void LoadAttachments()
        {
            try
            {
                log.Debug("LoadAttachments() start");
                // Selects ATTACHMENT elements that are direct children of any ATTACHMENTS element;
                // when none are found, attachments stays null rather than becoming an empty array.
                XmlNodeList metaNodeList = innerContentXmlDocument.SelectNodes("//ATTACHMENTS/ATTACHMENT");

                //If there are any Attachments, we want to create an instance of Attachment for each node
                if (metaNodeList != null && metaNodeList.Count > 0)
                {
                    log.Debug("Found attachment node. Xpath = //ATTACHMENTS/ATTACHMENT");
                    ArrayList list = new ArrayList();
                    foreach (XmlNode metaNode in metaNodeList)
                    {
                        System.Xml.XmlElement element = (System.Xml.XmlElement)metaNode;

                        // Both attributes must be present; a missing one throws when .Value is
                        // read, and the catch below clears attachments.
                        string fileName = element.Attributes["FileName"].Value;
                        string fileExtension = element.Attributes["FileExtension"].Value;
                        string base64Text = element.InnerText;

                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Creating attachment object:");
                            log.Debug("Attachment.Filename = " + fileName + "." + fileExtension);
                            log.Debug("Attachment.FileExtension = " + fileExtension);
                            if (base64Text != null)
                            {
                                log.Debug("Attachment.FileData.Length (base64 encoded) = " + base64Text.Length);
                            }
                        }
                        
                        //convert the filecontent to binary
                        byte[] binaryContent = Convert.FromBase64String(base64Text);

                        Attachment attachment = new Attachment();
                        // Example: FileName="invoice" and FileExtension="pdf" give the file name
                        // invoice.pdf and the extension pdf.
                        attachment.SetFilename(fileName + "." + fileExtension);
                        attachment.SetFileExtension(fileExtension);
                        attachment.SetFiledata(binaryContent);

                        list.Add(attachment);
                    }
                    // The array is assigned only after every element has decoded, so callers never
                    // see a partial list.
                    this.attachments = (Attachment[]) list.ToArray(typeof(Attachment));
                }
                else
                {
                    log.Debug("No attachment node.");
                }
            }
            catch
            {
                // An attachment failure leaves no attachments from an earlier load.
                this.attachments = null;
                throw;
            }
            finally 
            {
                log.Debug("LoadAttachments() end");
            }
        }

        /// <summary>
        /// Writes nothing unless debug logging is enabled; each value is logged only if LoadContent
        /// set it, and both documents are logged as their full OuterXml.
        /// </summary>
        public void Log()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("HttpPostReceivedContent.FileNameID = " + FileNameID);
                if (this.PdfBinary != null)
                {
                    log.Debug("HttpPostReceivedContent.PdfBinary.Length = " + PdfBinary.Length);
                }

                if (this.Attachments != null)
                {
                    log.Debug("HttpPostReceivedContent.Attachments.Length = " + this.Attachments.Length);
                }

                if (this.XmlDocument != null)
                {
                    log.Debug("HttpPostReceivedContent.XmlDocument = " + xmlDocument.OuterXml);
                }

                if (this.InnerContentXmlDocument != null)
                {
                    log.Debug("HttpPostReceivedContent.InnerContentXmlDocument = " + innerContentXmlDocument.OuterXml);
                }
            }
        }
    }
}

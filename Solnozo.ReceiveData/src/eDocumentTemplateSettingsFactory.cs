using System;
using System.Linq;
using Nini.Config;
using Solnozo.ReceiveData.Common;
using System.Xml;

namespace Solnozo.ReceiveData
{
    /// <summary>
    /// Builds the template settings for one received envelope: resolves the form type, loads that
    /// section, then optionally follows a goto section derived from values in the form XML.
    /// </summary>
    internal sealed class eDocumentTemplateSettingsFactory
    {

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(eDocumentTemplateSettingsFactory).FullName);
        // The configuration of the Create call running on this thread; each request thread has its own.
        [ThreadStatic]
        private static IniConfigSource source;
        
        /// <summary>
        /// The lazy singleton has no locking, so two concurrent first requests can each construct
        /// an instance; the configuration of a Create call is kept per thread, so concurrent
        /// Create calls don't share it.
        /// </summary>
        private static eDocumentTemplateSettingsFactory _instance;
        public static eDocumentTemplateSettingsFactory Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new eDocumentTemplateSettingsFactory();
                }
                return _instance;
            }
        }
 
        private eDocumentTemplateSettingsFactory()
        { 
        }

        /// <summary>
        /// When configuration is null, Settings.ini next to the application base directory is
        /// loaded on every call.
        /// </summary>
        public eDocumentTemplateSettings Create(HttpPostReceivedContent receivedContent, IniConfigSource configuration )
        {
            // Runs before the null check on receivedContent, so a null content still replaces this
            // thread's source first.
            this.EnsureSourceConfig(configuration);
            
            if (receivedContent == null) { throw new ArgumentNullException("receivedContent"); }
            
            //Resolve the søknadstype
            string soknadType = this.GetSoknadType(receivedContent);
            log.Debug("Resolved type = " + soknadType);

            //Instantiate and load the søknad's file store settings
            eDocumentTemplateSettings settings = new eDocumentTemplateSettings(soknadType, source);
            // An empty type skips loading, but the settings object is still returned so the goto
            // step and namespaces still apply.
            if (!string.IsNullOrEmpty(soknadType))
            {
                settings.Load(soknadType, false);
            }
            else
            {
                log.Debug("Type was NOT found");
            }

            // GotoConfig must be "format|xpath1,xpath2,..." where the format uses {0}, {1}...
            // placeholders. A value without '|' makes gotos[1] throw IndexOutOfRangeException.
            if (!string.IsNullOrEmpty(settings.GotoConfig)) {

                // Split the goto configuration, so we know where to find the goto section name and goto xpath set.
                // Example:
                // // Common|???/klageSoknad/arendsType
                //  - goto-section must be "Common"
                //  - goto-xpaths must be ??? and the arendsType node under klageSoknad
                string[] gotos = settings.GotoConfig.Split('|');

                // For example, "Klage{0}|/klageSoknad/arendsType" with arendsType "A" gives
                // goto_name "KlageA".
                string gotoSection = gotos[0];
                string[] xpaths = gotos[1].Split(',');

                // Do the look ups for each xpath node in the xml document
                string[] gotoArr = new string[xpaths.Length];
                for (int i = 0; i < xpaths.Length; i++) {
                    // Each goto XPath is evaluated against the inner XMLDATA document with the
                    // configured namespace prefixes.
                    XmlNode node = receivedContent.XmlDocument.SelectSingleNode(xpaths[i], this.GetXmlNamespaces(receivedContent.XmlDocument));
                    if (node != null) {
                        // An unmatched XPath leaves its slot null, which string.Format renders as
                        // an empty string.
                        gotoArr[i] = node.InnerText;
                    }
                }

                // create the gotoname
                string goto_name = string.Format(gotoSection, gotoArr);

                // Loading is skipped when the goto name equals the already loaded type, so the
                // same section is not loaded twice.
                if (!string.IsNullOrEmpty(goto_name) && goto_name != soknadType) settings.Load(goto_name, false);
            }

            // A fresh namespace manager bound to the XMLDATA document's NameTable is attached for
            // later XPath use.
            settings.Namespaces = this.GetXmlNamespaces(receivedContent.XmlDocument);

            log.Debug("eDocumentTemplateSettings = " + settings.ToString());

            return settings;
            }

        /// <summary>
        /// Dispatches on the configured identifikator mode; the result is trimmed, so surrounding
        /// whitespace in XML values never reaches section lookup.
        /// </summary>
        private string GetSoknadType(HttpPostReceivedContent receivedContent)
        {
            string soknadType = string.Empty;
            IdentifikatorModes mode = this.GetIdentifikatorMode();
            log.Debug("Identifikator mode = " + mode.ToString());
            if (mode == IdentifikatorModes.FormID)
            {
                soknadType = this.GetSoknadTypeFormID(receivedContent.InnerContentXmlDocument);
            }
            else if (mode == IdentifikatorModes.ValueMatch)
            {
                soknadType = this.GetSoknadTypeValueMatch(receivedContent.XmlDocument);
            }
            else if (mode == IdentifikatorModes.NodeExists)
            {
                soknadType = this.GetSoknadTypeNodeExists(receivedContent.XmlDocument);
            }
            else
            {
                throw new DoReceiveException("Invalid configuration. Unsupported identifikator mode: " + mode.ToString());
            }
            return soknadType.Trim();
        }

        /// <summary>
        /// This is equivalent to the EoF "mail begrunnelse" approach. Look for //Respons/@FormID and use whatever value it has.
        /// </summary>
        /// <param name="soknad"></param>
        /// <returns></returns>
        private string GetSoknadTypeFormID(XmlDocument soknad)
        {
            // FormID mode reads the envelope document, not XMLDATA, and requires a non-empty
            // FormID attribute.
            XmlNode identifikator = soknad.SelectSingleNode("//Respons/@FormID");
            if (identifikator == null) {
                throw new DoReceiveException("Attribute FormID not found.");
            }

            if (string.IsNullOrEmpty(identifikator.InnerText)) {
                throw new DoReceiveException("Attribute FormID found, but had no value.");
            }

            return identifikator.InnerText;
        }


        /// <summary>
        /// Tries each comma-separated XPath in order and takes the first one that selects any node.
        /// Later XPaths are ignored once one matches.
        /// </summary>
        private string GetSoknadTypeValueMatch(XmlDocument soknad)
        {
            string match = string.Empty;

            if (!source.Configs["Config"].Contains("Identifikator xpath")) {
                throw new DoReceiveException("Config must contain a value for the parameter Identifikator xpath");
            }

            string xpath = source.Configs["Config"].Get("Identifikator xpath");
            log.Debug("Identifikator xpath(s) = " + xpath);
            //Ex. Format: "/eDokument/soknadTypeEn.navn, /klageSoknad/soknadType, /foreleggingMedSvar/sakstypeNavn"
            string[] arr = xpath.Split(',');

            // Items are not trimmed, so the leading space in ", /klageSoknad/..." stays part of
            // the XPath expression.
            foreach (string item in arr) {
                XmlNodeList nodes = soknad.SelectNodes(item, this.GetXmlNamespaces(soknad));
                if (nodes != null 
                    && nodes.Count > 0) {

                    if (nodes.Count > 1) { 
                        // Handles multiple nodes with different values. Logically, any node
                        // with a value should be chosen. However, the purpose here is to distinguish between different
                        // eDocuments - which require SingleTemplate. Choosing a node with an empty value puts us on choose
                        // several templates, which is unwanted.
                        string val0 = nodes[0].InnerText;
                        foreach (XmlNode node in nodes) {
                            if (node.InnerText != val0) {
                                throw new DoReceiveException("Unable to resolve unique type for søknad: Found several nodes at XPath = '" + xpath + "', and the nodes have conflicting values: " + val0 + ", " + node.InnerText);
                            }
                        }
                    }
                    // All matched nodes have the same value here, so the first one is
                    // representative.
                    match = nodes[0].InnerText;
                    break;
                }
            }

            // An XPath that matches only empty nodes also ends here, because an empty match counts
            // as not found.
            if (string.IsNullOrEmpty(match)) {
                throw new DoReceiveException("Cannot find node(s) with given XPath(s) = '" + xpath + "'. Please specify an XPath expression that results in a node.");
            }

            return match;
        }

        /// <summary>
        /// Scans every config section for an "Identifikator xpath"; exactly one may match. With no
        /// match, "Default" is returned.
        /// </summary>
        private string GetSoknadTypeNodeExists(XmlDocument soknad) {
            string matchingSection = "Default";
            bool matchFound = false;
            string matchingSectionName = string.Empty;
            string matchingXpath = string.Empty;

            foreach (IConfig config in source.Configs) {
                if (config.Contains("Identifikator xpath")) {
                    string xpath = config.Get("Identifikator xpath");
                    XmlNode node = soknad.SelectSingleNode(xpath, this.GetXmlNamespaces(soknad));
                    if (node != null) {
                        // Two matching sections are ambiguous and rejected rather than resolved by
                        // order.
                        if (matchFound) {
                            throw new DoReceiveException("Unable to resolve unique type for søknad: Several config sections match the same soknad. [" + matchingSectionName + "].[" + matchingXpath + "] and [" + config.Name + "].[" + xpath + "]");
                        }
                        // The result is the matching config section's name.
                        matchingSection = config.Name;
                        matchFound = true;
                        matchingSectionName = config.Name;
                        matchingXpath = xpath;
                    }
                }
            }

            return matchingSection;
        }

        /// <summary>
        /// A missing [Config] section or missing mode key falls back to FormID; an unrecognised
        /// value throws. Comparison is case-insensitive via ToUpper.
        /// </summary>
        private IdentifikatorModes GetIdentifikatorMode() {
            IdentifikatorModes mode = IdentifikatorModes.ValueMatch;
            if (source.Configs["Config"] == null) {
                return IdentifikatorModes.FormID;// default is FormID for backward compatibility.
            }

            if (!source.Configs["Config"].Contains("Identifikator mode")) {
                return IdentifikatorModes.FormID;// default is FormID for backward compatibility.
            }

            string identMode = source.Configs["Config"].Get("Identifikator mode");
            if (identMode.ToUpper() == "Node exists".ToUpper()) {
                mode = IdentifikatorModes.NodeExists;
            } else if (identMode.ToUpper() == "Value match".ToUpper()) {
                mode = IdentifikatorModes.ValueMatch;
            } else if (identMode.ToUpper() == "FormID".ToUpper()) {
                mode = IdentifikatorModes.FormID;
            } else {
                throw new DoReceiveException("Invalid configuration. Unsupported identifikator mode: " + identMode);
            }
            return mode;
        }

        /// <summary>
        /// Builds a new manager on each call from "Xml namespaces" as "prefix=uri|prefix=uri". An
        /// entry without '=' throws IndexOutOfRangeException.
        /// </summary>
        private XmlNamespaceManager GetXmlNamespaces(XmlDocument soknad) {
            log.Debug("GetXmlNamespaces() start");
            XmlNamespaceManager nsm = new XmlNamespaceManager(soknad.NameTable);

            if (source.Configs["Config"] != null && source.Configs["Config"].Contains("Xml namespaces")) {
                //String with namespace prefix/value pairs, eg "soap=http://soap.com|foo=bar"
                string xmlns = source.Configs["Config"].Get("Xml namespaces");
                if (xmlns != null) {
                    string[] nsarr = xmlns.Split('|');
                    // Split always returns at least one element, so this else branch is never
                    // reached.
                    if (nsarr.Length > 0) {
                        for (int i = 0; i < nsarr.Length; i++) {
                            string xmlprefix = nsarr[i].Split('=')[0];
                            string xmlnamespace = nsarr[i].Split('=')[1];
                            nsm.AddNamespace(xmlprefix, xmlnamespace);
                            log.Debug(string.Format("Added namespace [{0}] = [{1}]", xmlprefix, xmlnamespace));
                        }
                    } else {
                        log.Debug("No xml namespaces specified (value not found).");
                    }
                } else {
                    log.Debug("No xml namespaces specified (value not found).");
                }
            } else {
                log.Debug("No xml namespaces specified (key not found).");
            }

            log.Debug("GetXmlNamespaces() end");

            return nsm;
        }
        
        /// <summary>
        /// Keys are matched case-insensitively and boolean reads accept on/yes/1 and off/no/0. The
        /// aliases are added again on every call to the same source.
        /// </summary>
        private void EnsureSourceConfig(IniConfigSource configuration) {
            if (configuration == null) {
                source = new IniConfigSource(AppDomain.CurrentDomain.BaseDirectory + @"\Settings.ini");
            } else {
                source = configuration;
            }
            source.CaseSensitive = false;
            // Configure aliases
            source.Alias.AddAlias("on", true);
            source.Alias.AddAlias("true", true);
            source.Alias.AddAlias("yes", true);
            source.Alias.AddAlias("1", true);
            source.Alias.AddAlias("off", false);
            source.Alias.AddAlias("false", false);
            source.Alias.AddAlias("no", false);
            source.Alias.AddAlias("0", false);
        }
    }
        
    }

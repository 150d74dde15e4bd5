/*
 * Collects the folder, link and file-name settings that apply to one kind of received document,
 * read from an ini configuration. The constructor loads the "Default" section, which must supply a
 * Soknader path, and fills in a default file-name pattern. Later calls to Load with another
 * section name overlay that section's values on the defaults, deriving unset paths from the ones
 * already held. Every Load call ends by adding trailing backslashes to the paths and, when the
 * Config section allows it, creating the folders.
 */
using System;
using System.Text;
using Nini.Config;
using log4net;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Solnozo.ReceiveData
{
    internal sealed class eDocumentTemplateSettings
    {
        private static ILog log = LogManager.GetLogger(typeof(eDocumentTemplateSettings).FullName);
        /// <summary>
        /// Load and EnsureDirectoryExistence read their sections from this source on every call.
        /// </summary>
        private IniConfigSource source;
        private string _soknaderPath;
        private string _vedleggPath;
        private string _vedleggLinkPath;
        private string _vedleggLinkXPath;
        private string _filnavnSyntax;
        private string _filnavnPrefixSyntax;
        private string _importedFile;
        private string _identifikatorType;
        private XmlNamespaceManager _namespaces;

        public string SoknaderPath
        {
            get { return _soknaderPath; }
        }

        public string VedleggPath
        {
            get { return _vedleggPath; }
        }

        public string VedleggLinkPath
        {
            get { return _vedleggLinkPath; }
        }

        public string VedleggLinkXPath
        {
            get { return _vedleggLinkXPath; }
        }

        public string FilnavnSyntax
        {
            get { return _filnavnSyntax; }
        }


        public string FilnavnPrefixSyntax
        {
            get { return _filnavnPrefixSyntax; }
        }

        public string ImportedFile
        {
            get { return _importedFile; }
        }

        public string IdentifikatorType
        {
            get { return _identifikatorType; }
        }

        public XmlNamespaceManager Namespaces
        {
            get { return _namespaces; }
            set { _namespaces = value; }
        }

        /// <summary>
        /// Set by each Load whose section exists; it is true unless that section sets it to false.
        /// </summary>
        public bool Decrypt { get; private set; }

        /// <summary>
        /// If config settings exist with a reference to an existing XML file, this is where the file is set.
        /// </summary>
        public string GotoConfig { get; set; }

        #region Constructors

        public eDocumentTemplateSettings(string identifikatorType, IniConfigSource configuration)
        {
            this._identifikatorType = identifikatorType;

            source = configuration;
            LoadDefaults();
        }

        #endregion

        #region Methods

        private void LoadDefaults()
        {
            Load("Default", true);

            // The default pattern applies only when the Default section gives none. A later Load
            // may still replace it.
            if (String.IsNullOrEmpty(this.FilnavnSyntax))
            {
                this._filnavnSyntax = "{FormIdentifikator}_{ReferenceNumber}";
            }
        }
        #endregion

        #region Methods

        public override string ToString()
        {
            StringBuilder r = new StringBuilder();

            r.Append("[SoknaderPath = ");
            r.Append(this.SoknaderPath);
            r.Append("] ");
            r.Append("[VedleggPath = ");
            r.Append(this.VedleggPath);
            r.Append("] ");
            r.Append("[VedleggLinkPath = ");
            r.Append(this.VedleggLinkPath);
            r.Append("] ");
            r.Append("[VedleggLinkXPath = ");
            r.Append(this.VedleggLinkXPath);
            r.Append("]");
            r.Append("[FilnavnSyntax = ");
            r.Append(this.FilnavnPrefixSyntax);
            r.Append("]");

            return r.ToString();
        }

        /// <summary>
        /// Reads configuration file to get needed setups for the 'type' of forms being sent.
        /// </summary>
        /// <param name="type">Document type</param>
        public void Load(string type, bool isDefault)
        {
            // Values are overlaid in place. Keys absent from this section keep what an earlier
            // Load set, except for the derived paths below.
            if (source.Configs[type] != null)
            {
                log.Debug("source.Configs[" + type + "] found");
 
                if (source.Configs[type].Contains("Soknader path"))
                {
                    _soknaderPath = source.Configs[type].Get("Soknader path");
                }
                else if (!isDefault)
                {
                    // A non-default section without its own path appends its type name to the
                    // current Soknader path. For example, "D:\Soknader\" becomes
                    // "D:\Soknader\ABC", and then "D:\Soknader\ABC\" after EnsureTrailingSlash.
                    _soknaderPath += type;
                }

                if (source.Configs[type].Contains("Vedlegg path"))
                {
                    _vedleggPath = source.Configs[type].Get("Vedlegg path");
                }
                else
                {
                    // Falls back to the Soknader path resolved earlier in this call, so both
                    // settings point to the same folder.
                    _vedleggPath = SoknaderPath;
                }

                if (source.Configs[type].Contains("Vedlegg link path"))
                {
                    _vedleggLinkPath = source.Configs[type].Get("Vedlegg link path");
                }
                else
                {
                    // The link path falls back to the attachment path in the same way.
                    _vedleggLinkPath = VedleggPath;
                }

                if (source.Configs[type].Contains("Vedlegg link xpath"))
                {
                    _vedleggLinkXPath = source.Configs[type].Get("Vedlegg link xpath");
                }


                if (source.Configs[type].Contains("Filnavn syntax"))
                {
                    _filnavnSyntax = source.Configs[type].Get("Filnavn syntax");
                }

                if (source.Configs[type].Contains("Filnavnprefix syntax"))
                {
                    _filnavnPrefixSyntax = source.Configs[type].Get("Filnavnprefix syntax");
                }

                if (source.Configs[type].Contains("Goto config"))
                {
                    this.GotoConfig = source.Configs[type].Get("Goto config");
                }

                // The Default section always sets ImportedFile, using "xml" when the key is
                // absent. Other sections change it only when they name a value.
                if (isDefault)
                {
                    _importedFile = source.Configs[type].Get("Imported file", "xml");
                }
                else
                {
                    if (source.Configs[type].Contains("Imported file"))
                    {
                        _importedFile = source.Configs[type].Get("Imported file", "xml");
                    }
                }


                if (source.Configs[type].Contains("Decrypt"))
                    this.Decrypt = source.Configs[type].GetBoolean("Decrypt", true);
                else
                    this.Decrypt = true;

            }
            else
            {
                log.Debug("source.Configs[" + type + "] NOT found");
            }

            // Only the default load enforces a Soknader path. The error message distinguishes a
            // missing section from a missing key.
            if (isDefault && !ContainsSoknaderPath())
            {
                if (source.Configs[type] == null)
                {
                    throw new ConfigurationErrorsException("Settings.ini must contain a config block for søknad with type = " + type);
                }

                if (!source.Configs[type].Contains("Soknader path"))
                {
                    throw new ConfigurationErrorsException("Settings.ini must contain a soknader setting for søknad with type = " + type);
                }
            }

            // Both steps run after every Load, even when the section was not found.
            EnsureTrailingSlash();
            EnsureDirectoryExistence();
        }

        /// <summary>
        /// Appends a backslash to each of the three paths that is non-empty and lacks one. Null or
        /// empty paths are left as they are.
        /// </summary>
        private void EnsureTrailingSlash()
        {
            if (SoknaderPath != null && SoknaderPath.Length > 0)
            {
                if (!SoknaderPath.EndsWith(@"\"))
                {
                    _soknaderPath = _soknaderPath + @"\";
                }
            }

            if (VedleggPath != null && VedleggPath.Length > 0)
            {
                if (!VedleggPath.EndsWith(@"\"))
                {
                    _vedleggPath = _vedleggPath + @"\";
                }
            }

            if (VedleggLinkPath != null && VedleggLinkPath.Length > 0)
            {
                if (!VedleggLinkPath.EndsWith(@"\"))
                {
                    _vedleggLinkPath = _vedleggLinkPath + @"\";
                }
            }
        }

        /// <summary>
        /// Folders are created only when a Config section exists and its "Create directories" value
        /// is true or absent. With no Config section, nothing is created. The attachment folder is
        /// skipped when it equals the Soknader folder, and the link path is never created.
        /// </summary>
        private void EnsureDirectoryExistence()
        {
            bool createDirectories = false;
            if (source.Configs["Config"] != null)
            {
                createDirectories = source.Configs["Config"].GetBoolean("Create directories", true);
            }


            if (createDirectories)
            {
                if (SoknaderPath != null && SoknaderPath.Length > 0)
                {
                    CreateDirectory(SoknaderPath);
                }

                if (VedleggPath != null && VedleggPath.Length > 0 && VedleggPath != SoknaderPath)
                {
                    CreateDirectory(VedleggPath);
                }
            }
        }

        private void CreateDirectory(string path)
        {
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }


        /// <summary>
        /// Each Contains helper reports whether its value is non-null and non-empty.
        /// </summary>
        public bool ContainsSoknaderPath()
        {
            return (SoknaderPath != null && SoknaderPath.Length > 0);
        }

        public bool ContainsVedleggPath()
        {
            return (VedleggPath != null && VedleggPath.Length > 0);
        }

        public bool ContainsVedleggLinkXPath()
        {
            return (VedleggLinkXPath != null && VedleggLinkXPath.Length > 0);
        }

        public bool ContainsVedleggLinkPath()
        {
            return (VedleggLinkPath != null && VedleggLinkPath.Length > 0);
        }
        #endregion
    }
}

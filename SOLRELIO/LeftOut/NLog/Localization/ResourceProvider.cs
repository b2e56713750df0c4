/*
 * Loads localized UI strings from an XML language file in a package and serves them by ID. A
 * language change clears the string map and reloads the file for the new culture, falling back to
 * en-US if that file fails. Each text is reformatted on load, turning simple HTML paragraphs,
 * lists and line breaks into plain lines with bullets. GetString returns the stored text or, when
 * no entry exists, the lookup key itself. Package must be set before any culture is loaded, since
 * every file is read through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using SOLRELIO.Core;
using NLog;

namespace SOLRELIO.Localization
{
    public class ResourceProvider : IResourceProvider, IDisposable, IResourceProviderCulture
    {
        protected string _ResourceFile;
        /// <summary>
        /// Maps a text ID to its formatted string. It is cleared on every language change and set
        /// to null by Dispose.
        /// </summary>
        private Dictionary<string, string> _StringMap;
        /// <summary>
        /// Tag replacements applied as the last formatting step. Paragraph and list tags are
        /// removed, and each list item opening becomes a bullet followed by SPACE.
        /// </summary>
        private Dictionary<string, string> _ReplaceMap;
        private const string SPACE = "  ";
        private IDPIPackage _Package;

        // Fields...
        protected string _LanguageChange = string.Empty;

        /// <summary>
        /// The culture whose file was requested last. It becomes en-US when the requested culture's
        /// file fails to load.
        /// </summary>
        protected string _CurrentCulture = string.Empty;
        private LanguageChangedDelegate _LanguageChanged;
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        //!< Used for Tracing of SOLRELIO.

        #region CONSTRUCTORS

        /// <summary>
        ///   This is the default constructor for the resource provider where the
        ///   Provide the resource file for the current culture.
        /// </summary>
        /// <param name="logger"> Logger used for tracing  </param>
        public ResourceProvider(Logger logger)
        {
            _Log = logger;
            _StringMap = new Dictionary<string, string>();
            _ReplaceMap = new Dictionary<string, string>();
            // This handler is subscribed first, so on a language change the map is cleared and
            // reloaded before later subscribers are notified, and they read the new strings.
            LanguageChanged += ResourceProvider_LanguageChanged;
            _ReplaceMap["<P>"] = "";
            _ReplaceMap["<p>"] = "";
            _ReplaceMap["</P>"] = "";
            _ReplaceMap["</p>"] = "";
            _ReplaceMap["<ul>"] = "";
            _ReplaceMap["<UL>"] = "";
            _ReplaceMap["</ul>"] = "";
            _ReplaceMap["</UL>"] = "";
            _ReplaceMap["<ol>"] = "";
            _ReplaceMap["<OL>"] = "";
            _ReplaceMap["</ol>"] = "";
            _ReplaceMap["</OL>"] = "";
            _ReplaceMap["<li>"] = "•" + SPACE;
            _ReplaceMap["<LI>"] = "•" + SPACE;
            _ReplaceMap["</li>"] = "";
            _ReplaceMap["</LI>"] = "";
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        /// <summary>
        ///  gets sets the current language .
        /// </summary>
        public string LanguageChange
        {
            get { return _LanguageChange; }
            set
            {
                _LanguageChange = value;
                // The new value is passed as the culture, so the reload looks for that culture's
                // file and, when it fails, loads en-US.
                OnLanguageChanged(value);
            }
        }

        /// <summary>
        ///   gets or sets theSOLRELIOPackage
        /// </summary>
        /// <value>SOLRELIOPackage</value>
        public IDPIPackage Package
        {
            get { return _Package; }
            set { _Package = value; }
        }

        #endregion PROPERTIES

        #region LANGUAGE_CHANGED

        private void ResourceProvider_LanguageChanged(string culture)
        {
            _StringMap.Clear();
            SetCurrentUICulture(culture);
        }

        public event LanguageChangedDelegate LanguageChanged
        {
            add { _LanguageChanged += value; }
            remove { _LanguageChanged -= value; }
        }

        /// <summary>
        /// Public, so callers can trigger a reload without going through LanguageChange.
        /// </summary>
        public void OnLanguageChanged(string culture)
        {
            if (_LanguageChanged != null)
            {
                _LanguageChanged(culture); // Notify everybody that language is changed
            }
        }

        #endregion LANGUAGE_CHANGED

        /// <summary>
        ///   Extracts the string that refers to a key in the resource System.Collections.Hashtable
        /// </summary>
        public string GetString(string lookupString)
        {
            if (string.IsNullOrEmpty(lookupString))
            {
                return string.Empty;
            }

            // done to prevent an exception when ResourceProvider is not loaded.
            if (_StringMap == null)
            {
                return lookupString;
            }

            if (_StringMap.ContainsKey(lookupString))
            {
                return _StringMap[lookupString];
            }

            // Only keys that look like resource IDs are logged as missing, and other text passes
            // through silently. For example, a missing "res_Ok" is logged and returned as
            // "res_Ok".
            if (lookupString.Contains("res_") || lookupString.Contains("dnt_"))
            {
                _Log.Error("Localized string not found for label : " + lookupString);
            }
            return lookupString;
        }

        /// <summary>
        ///   Event method to change the Resource file the File name Based upon the current culture .
        /// </summary>
        /// <param name="culture">culture muned to be loaded</param>
        public void SetCurrentUICulture(string culture)
        {
            LoadResourceFile(culture);
        }

        /// <summary>
        /// A null or empty culture loads nothing and leaves the map as the handler cleared it. A
        /// culture such as fr-FR maps to "Languages.fr-FR.Application.lang". Load never clears the
        /// map, so if that file fails partway, entries already read stay and the en-US file adds
        /// only IDs not yet present.
        /// </summary>
        private void LoadResourceFile(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
            {
                _CurrentCulture = culture;
                _ResourceFile = string.Format("Languages.{0}.Application.lang", culture);

                if (!Load(_ResourceFile))
                {
                    // culture is not supported or language file not found
                    // Load resource file for en-US culture.
                    _CurrentCulture = "en-US";
                    _ResourceFile = string.Format("Languages.{0}.Application.lang", _CurrentCulture);
                    Load(_ResourceFile);
                }
            }
        }

        /// <summary>
        /// Unsubscribes the reload handler and drops both maps and the package. Afterwards
        /// GetString returns keys unchanged because of its null check.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                LanguageChanged -= ResourceProvider_LanguageChanged;
                if (_StringMap != null)
                {
                    _StringMap.Clear();
                    _StringMap = null;
                }
                if (_ReplaceMap != null)
                {
                    _ReplaceMap.Clear();
                    _ReplaceMap = null;
                }

                if (_Package != null)
                {
                    _Package = null;
                }
            }
            GC.Collect();
        }

        /// <summary>
        ///   Dispose this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Upper-case list tags are folded to lower case, and then each list tag is put on its own
        /// line. Blank lines are dropped so every tag and text segment ends up on a separate
        /// trimmed line before the &lt;br/&gt; variants become line breaks.
        /// </summary>
        private string HtmlTidy(string text)
        {
            text = text.Replace("<UL>", "<ul>");
            text = text.Replace("</UL>", "<ul>");
            text = text.Replace("<OL>", "<ul>");
            text = text.Replace("</OL>", "<ul>");
            text = text.Replace("<LI>", "<li>");
            text = text.Replace("</LI>", "</li>");
            text = text.Replace("<ul>", "\r\n<ul>");
            text = text.Replace("</ul>", "</ul>\r\n");
            text = text.Replace("<li>", "\r\n<li>");
            text = text.Replace("</li>", "</li>\r\n");

            var cleanLines = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                var reader = new StringReader(text);
                string line = null;

                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (!string.IsNullOrEmpty(line))
                    {
                        cleanLines.Add(line);
                    }
                }
            }
            string[] lines = cleanLines.ToArray();
            text = string.Join("\r\n", lines);
            text = text.Replace("<br/>", "\r\n");
            text = text.Replace("<BR/>", "\r\n");
            text = text.Replace("<br />", "\r\n");
            text = text.Replace("<BR />", "\r\n");
            return text;
        }

        /// <summary>
        /// For example, "&lt;p&gt;Hi&lt;/p&gt;&lt;ul&gt;&lt;li&gt;A&lt;/li&gt;&lt;/ul&gt;" is split
        /// into the lines "&lt;p&gt;Hi&lt;/p&gt;", "&lt;ul&gt;", "&lt;li&gt;A&lt;/li&gt;" and
        /// "&lt;/ul&gt;". The replace map then yields "Hi", an empty line and "•  A" after the
        /// final trim.
        /// </summary>
        private string ToFormattedText(string text)
        {
            text = text.Trim();
            text = HtmlTidy(text);
            // Replace line spaces with spaces

            var reader = new StringReader(text);
            string line = null;
            string content = "";
            while ((line = reader.ReadLine()) != null)
            {
                if (content != "")
                {
                    content += "\r\n";
                }
                content += line.Trim();
            }
            text = content;
            foreach (KeyValuePair<string, string> pair in _ReplaceMap)
            {
                if (text.Contains(pair.Key))
                {
                    text = text.Replace(pair.Key, pair.Value);
                }
            }

            text = text.Trim();
            return text;
        }

        public bool Load(string resourceFile)
        {
            try
            {
                var xmlDocument = new XmlDocument();
                // No external resources such as DTDs are fetched while loading.
                xmlDocument.XmlResolver = null;
                // Package must be set; a null package throws here and the general catch returns
                // false.
                Stream fs = _Package.GetFileStream(resourceFile);
                xmlDocument.Load(fs);
                XPathNavigator navigator = xmlDocument.CreateNavigator();
                XPathExpression expression = navigator.Compile("/configuration/textSection/Text");
                XPathNodeIterator iterator = navigator.Select(expression);
                while (iterator.MoveNext())
                {
                    // The ID attribute is the key. When an ID appears more than once, or is
                    // already in the map, the first text is kept.
                    string attribute = iterator.Current.GetAttribute("ID", "");
                    if (!_StringMap.ContainsKey(attribute))
                    {
                        _StringMap.Add(attribute, ToFormattedText(iterator.Current.Value));
                    }
                }
                xmlDocument = null;
                navigator = null;
                GC.Collect();
            }
            catch (FileNotFoundException ex)
            {
                _Log.Error("Resource file {0} Not found. Check file path and try again" + resourceFile, ex);
                return false;
            }
            catch (Exception ex)
            {
                _Log.Error("Failed to load the file : " + resourceFile + ex);
                return false;
            }
            return true;
        }
    }
}

/*
 * Loads localized strings for one culture from XML language files inside a package and returns
 * them by ID. Setting LanguageChange raises LanguageChanged. The provider's own handler,
 * subscribed in the constructor, clears the string map and reloads through SetCurrentUICulture and
 * LoadResourceFile, falling back to en-US when the culture's file fails to load. Load passes each
 * Text element through ToFormattedText, which uses HtmlTidy to split list and line-break markup
 * into lines and then applies the replace map to strip tags and turn list items into bullets.
 * Package must be set before a culture is loaded, because Load reads the file from it.
 */
namespace SOLRELIO.Localization
{
    using SOLRELIO.Util;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;

    public class ResourceProvider : IResourceProvider, IDisposable, IResourceProviderCulture
    {
        protected string _ResourceFile;
        protected string _LanguageChange = string.Empty;
        protected string _CurrentCulture = string.Empty;
        /// <summary>
        /// Assigning any value, even the current one, clears and reloads the strings. An empty
        /// value clears them and loads nothing, so GetString then returns every ID unchanged.
        /// </summary>
        public string LanguageChange
        {
            get
            {
                return this._LanguageChange;
            }
            set
            {
                // The stored culture is passed to the event, so the handler reloads that culture.
                this._LanguageChange = value;
                this.OnLanguageChanged(value);
            }
        }
        private Dictionary<string, string> _StringMap;
        private Dictionary<string, string> _ReplaceMap;
        private const string SPACE = "  ";
        private SOLRELIO.Core.IDPIPackage _Package;
        public SOLRELIO.Core.IDPIPackage Package
        {
            get
            {
                return this._Package;
            }
            set
            {
                this._Package = value;
            }
        }
        protected ILogger _Log;
        private LanguageChangedDelegate _LanguageChanged;
        public event LanguageChangedDelegate LanguageChanged
        {
            add
            {
                this._LanguageChanged += value;
            }
            remove
            {
                this._LanguageChanged -= value;
            }
        }
        /// <summary>
        /// The provider's own handler is added first in the constructor, so subscribers added later
        /// run after the reload and see the new strings.
        /// </summary>
        public void OnLanguageChanged(string culture)
        {
            if (this._LanguageChanged != null)
            {
                this._LanguageChanged(culture);
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        public ResourceProvider(ILogger logger)
        {
            this._Log = logger;
            this._StringMap = new Dictionary<string, string>();
            this._ReplaceMap = new Dictionary<string, string>();
            this.LanguageChanged +=new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            
            // Tags mapped to empty text are removed by ToFormattedText, and list-item openers
            // become a bullet followed by two spaces.
            this._ReplaceMap["<P>"] = "";
            this._ReplaceMap["<p>"] = "";
            this._ReplaceMap["</P>"] = "";
            this._ReplaceMap["</p>"] = "";
            
            this._ReplaceMap["<ul>"] = "";
            this._ReplaceMap["<UL>"] = "";
            this._ReplaceMap["</ul>"] = "";
            this._ReplaceMap["</UL>"] = "";
            
            this._ReplaceMap["<ol>"] = "";
            this._ReplaceMap["<OL>"] = "";
            this._ReplaceMap["</ol>"] = "";
            this._ReplaceMap["</OL>"] = "";
            
            this._ReplaceMap["<li>"] = "•  ";
            this._ReplaceMap["<LI>"] = "•  ";
            this._ReplaceMap["</li>"] = "";
            this._ReplaceMap["</LI>"] = "";
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Clearing first matters because Load only adds IDs that are missing. Without it, the
            // previous culture's text would stay.
            this._StringMap.Clear();
            
            this.SetCurrentUICulture(culture);
        }

        public string GetString(string lookupString)
        {
            if (string.IsNullOrEmpty(lookupString))
                return string.Empty;

            // The map is null only after Dispose, and from then on every lookup returns its ID.
            if (_StringMap == null)
                return lookupString;

            if (_StringMap.ContainsKey(lookupString))
                return _StringMap[lookupString];
            else
            {
                // Only missing IDs that contain res_ or dnt_ are logged. Any other text is
                // returned as-is without a log entry.
                if (lookupString.Contains("res_") || lookupString.Contains("dnt_"))
                    this._Log.Error("Localized string not found for label : " + lookupString);

                return lookupString;
            }
        }

        public void SetCurrentUICulture(string culture)
        {
            this.LoadResourceFile(culture);
        }

        private void LoadResourceFile(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
            {
                this._CurrentCulture = culture;
                // For culture "de-DE" the name becomes "Languages.de-DE.Application.lang", which
                // is read from the package. An empty culture changes neither the file nor the
                // current culture.
                this._ResourceFile = string.Format("Languages.{0}.Application.lang", culture);

                if (!this.Load(this._ResourceFile))
                {
                    // On failure the culture falls back to en-US. If that load fails too, the map
                    // keeps whatever the failed loads had added.
                    this._CurrentCulture = "en-US";
                    this._ResourceFile = string.Format("Languages.{0}.Application.lang", this._CurrentCulture);
                    this.Load(this._ResourceFile);
                }
            }
        }

        #region "IResourceProvider Members"
        //Common

        public virtual void Dispose(bool disposable)
        {
            // dispose of managed and unmanaged resources
            if (disposable)
            {
                // After this, setting LanguageChange still raises the event but no longer reloads
                // strings.
                this.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                
                if (this._StringMap != null)
                {
                    this._StringMap.Clear();
                    this._StringMap = null;
                }

                if (this._ReplaceMap != null)
                {
                    this._ReplaceMap.Clear();
                    this._ReplaceMap = null;
                }

                if (this._Package != null)
                {
                    this._Package = null;
                }
            }
            GC.Collect();
        }

        //*******************************************************************
        // Function: HtmlTidy
        /// <summary>
        /// Normalises the list tags, trims each line, drops empty lines
        /// and turns line break tags into new lines.
        /// </summary>
        /// <param name="text">String</param>
        //*******************************************************************

        private string HtmlTidy(string text)
        {
            // Upper-case list tags are folded first, so the newline insertion below only has to
            // handle the lower-case forms.
            text = text.Replace("<UL>", "<ul>");
            text = text.Replace("</UL>", "<ul>");
            text = text.Replace("<OL>", "<ul>");
            text = text.Replace("</OL>", "<ul>");

            text = text.Replace("<LI>", "<li>");
            text = text.Replace("</LI>", "</li>");
            
            // For "<ul><li>A</li><li>B</li></ul>", trimming and dropping empty lines gives "<ul>",
            // "<li>A</li>", "<li>B</li>" and "</ul>". ToFormattedText then turns these into "•
            // A\r\n•  B".
            text = text.Replace("<ul>", "\r\n<ul>");
            text = text.Replace("</ul>", "</ul>\r\n");
            text = text.Replace("<li>", "\r\n<li>");
            text = text.Replace("</li>", "</li>\r\n");

            //Split all lines into a new array
            List<string> list = new List<string>();

            if (!string.IsNullOrEmpty(text))
            {
                StringReader reader = new StringReader(text);

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if(!string.IsNullOrEmpty(line))
                        list.Add(line);
                }
            }

            string[] strtextArray = list.ToArray();

            //Re-Construct the string.
            text = string.Join("\r\n", strtextArray);
            // Line-break tags become newlines only after the join, so the empty lines they create
            // survive here. ToFormattedText trims those lines again.
            text = text.Replace("<br/>", "\r\n");
            text = text.Replace("<BR/>", "\r\n");
            text = text.Replace("<br />", "\r\n");
            text = text.Replace("<BR />", "\r\n");

            return text;
        }

        /// <summary>
        /// convert the text to format
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string ToFormattedText(string text)
        {
            text = text.Trim();

            //Taking out \n or twp spaces in a patch from begining of the lines.
            text = this.HtmlTidy(text);

            //Replace substring with empty 
            StringReader reader = new StringReader(text);

            string line;
            string formattedText = "";
            while ((line = reader.ReadLine()) != null)
            {
                // Lines are rejoined with CRLF, each one trimmed, and no separator goes before the
                // first line.
                if (formattedText != "")
                    formattedText += "\r\n";

                formattedText += line.Trim();
            }
            text = formattedText;
        
            // Each key is replaced wherever it occurs, case-sensitively, so only the spellings
            // listed in the constructor are removed.
            foreach (KeyValuePair<string, string> item in this._ReplaceMap)
            {
                if (text.Contains(item.Key))
                {
                    text = text.Replace(item.Key, item.Value);
                }
            }

            // The final trim drops the newlines left at the ends where list tags were removed.
            text = text.Trim();
            return text;
        }

        public bool Load(string resourceFile)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no Package set this throws, and the general catch turns it into a log entry
                // and a false result.
                Stream resourceStream = this._Package.GetFileStream(resourceFile);
                xmlDoc.Load(resourceStream);

                //Using XPath to load the appropriate sections.
                XPathNavigator nav = xmlDoc.CreateNavigator();
                XPathExpression exp = nav.Compile("/configuration/textSection/Text");
                XPathNodeIterator it = nav.Select(exp);

                while (it.MoveNext())
                {
                    // An element without an ID attribute gets the empty string as its key.
                    string key = it.Current.GetAttribute("ID", "");

                    // Only the first Text element with a given ID is kept. Later duplicates, in
                    // the same file or in a fallback file, are skipped.
                    if (!this._StringMap.ContainsKey(key))
                        this._StringMap.Add(key, this.ToFormattedText(it.Current.Value));
                }

                //clean if any
                xmlDoc = null;
                nav = null;
                
                GC.Collect();
            }
            catch (FileNotFoundException fe)
            {
                // A missing file is logged and returns false, which makes LoadResourceFile try the
                // en-US file.
                this._Log.Exception(string.Format("Resource file {0} Not found. Check file path and try again", resourceFile), fe);
                return false;
            }
            catch (Exception ex)
            {
                this._Log.Exception("Failed to load the file : " + resourceFile, ex);
                return false;
            }
            return true;
        }
        #endregion
    }
}

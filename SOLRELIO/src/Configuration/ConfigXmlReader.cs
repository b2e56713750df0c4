using System.Xml;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Forward-only reader over one section of a configuration file. It adds the file name and
    /// line number that the parser logs with its errors.
    /// </summary>
    public class ConfigXmlReader
    {
        #region Private Variables

        private XmlReader _Reader;
        private IXmlLineInfo _LineInfo;
        private string _Filename;

        #endregion

        #region Constructor

        /// <summary>
        /// Reads from the given reader; filename is only used in messages.
        /// </summary>
        public ConfigXmlReader(XmlReader reader, string filename)
        {
            _Reader = reader;
            _LineInfo = reader as IXmlLineInfo;
            _Filename = filename;
        }
        #endregion

        #region Public Accessors

        public string Filename
        {
            get { return _Filename; }
        }

        /// <summary>
        /// Line of the current node, or 0 when the reader keeps no line information.
        /// </summary>
        public int LineNumber
        {
            get { return (_LineInfo != null && _LineInfo.HasLineInfo()) ? _LineInfo.LineNumber : 0; }
        }

        public int Depth
        {
            get { return _Reader.Depth; }
        }

        /// <summary>
        /// Name of the current element or attribute.
        /// </summary>
        public string Name
        {
            get { return _Reader.Name; }
        }

        /// <summary>
        /// Value of the current attribute.
        /// </summary>
        public string Value
        {
            get { return _Reader.Value; }
        }

        #endregion

        #region Public Functions

        public bool Read()
        {
            return _Reader.Read();
        }

        /// <summary>
        /// Skips to the next content node and tells whether it is a start or empty element.
        /// </summary>
        public bool IsStartElement()
        {
            return _Reader.IsStartElement();
        }

        public string GetAttribute(string name)
        {
            return _Reader.GetAttribute(name);
        }

        public bool MoveToFirstAttribute()
        {
            return _Reader.MoveToFirstAttribute();
        }

        public bool MoveToNextAttribute()
        {
            return _Reader.MoveToNextAttribute();
        }

        public bool MoveToElement()
        {
            return _Reader.MoveToElement();
        }

        #endregion
    }
}

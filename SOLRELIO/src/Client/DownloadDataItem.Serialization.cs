namespace SOLRELIO.Client
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using SOLRELIO.Util;
    using SOLRELIO.Data;

    public partial class DownloadDataItem
    {
        // Private Fields
        private static XmlSerializer serializer;

        /// <summary>
        /// Gets the XML serializer for this class.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                // The serializer is built lazily on first use and then reused. Two threads
                // arriving at the same time may each build one.
                if ((serializer == null))
                {
                    serializer = new XmlSerializer(typeof(DownloadDataItem));
                }
                return serializer;
            }
        }

        /// <summary>
        /// Serializes instance of this class into XML
        /// </summary>
        virtual public string Serialize()
        {
            StreamReader sr = null;
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                Serializer.Serialize(ms, this);
                // The stream is rewound to the start so the reader returns the XML just written.
                ms.Seek(0, SeekOrigin.Begin);
                sr = new StreamReader(ms);
                return sr.ReadToEnd();
            }
            finally
            {
                if ((sr != null))
                {
                    sr.Dispose();
                }
                if ((ms != null))
                {
                    ms.Dispose();
                }
            }
        }

        // Public Methods

        /// <summary>
        /// Deserializes XML data into an instance of DownloadDataItem
        /// </summary>
        public static bool Deserialize(string xml, out DownloadDataItem obj, out Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Deserializes XML data into an instance of DownloadDataItem
        /// </summary>
        public static bool Deserialize(string xml, out DownloadDataItem obj)
        {
            Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        /// <summary>
        /// Deserializes XML data into an instance of DownloadDataItem
        /// </summary>
        /// <remarks>An exception is raised if there is an error.</remarks>
        public static DownloadDataItem Deserialize(string xml)
        {
            StringReader sr = null;
            try
            {
                sr = new StringReader(xml);
                // Throws on malformed XML or if the root does not match DownloadDataItem.
                return ((DownloadDataItem)(Serializer.Deserialize(XmlReader.Create(sr))));
            }
            finally
            {
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// Deserializes XML data into an instance of DownloadDataItem
        /// </summary>
        public static DownloadDataItem Deserialize(Stream s)
        {
            return ((DownloadDataItem)(Serializer.Deserialize(XmlReader.Create(s))));
        }


        /// <summary>
        /// Writes the serialized XML representation of the this instance to a file.
        /// </summary>
        virtual public bool SaveToFile(string fileName, out Exception exception)
        {
            exception = null;
            try
            {
                SaveToFile(fileName);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Writes the serialized XML representation of the this instance to a file.
        /// </summary>
        virtual public void SaveToFile(string fileName)
        {
            StreamWriter sr = null;
            try
            {
                string xmlString = Serialize();
                FileInfo fileInfo = new FileInfo(fileName);
                // CreateText overwrites an existing file. WriteLine adds a trailing newline after
                // the XML.
                sr = fileInfo.CreateText();
                sr.WriteLine(xmlString);
                sr.Close();
            }
            finally
            {
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads an XML string from a file, then deserializes it into an instance the DownloadDataItem class.
        /// </summary>
        public static bool LoadFromFile(string fileName, out DownloadDataItem obj, out Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = LoadFromFile(fileName);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Reads an XML string from a file, then deserializes it into an instance the DownloadDataItem class.
        /// </summary>
        public static bool LoadFromFile(string fileName, out DownloadDataItem obj)
        {
            Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        /// <summary>
        /// Reads an XML string from a file, then deserializes it into an instance the DownloadDataItem class.
        /// </summary>
        public static DownloadDataItem LoadFromFile(string fileName)
        {
            FileStream fs = null;
            StreamReader sr = null;
            try
            {
                // The whole file is read into memory before it is deserialized.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                return Deserialize(xmlString);
            }
            finally
            {
                if ((fs != null))
                {
                    fs.Dispose();
                }
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }
    }
}

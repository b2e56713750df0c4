/*
 * Generic XML round trip for any type XmlSerializer can handle. SerializeObject writes the object
 * through an XmlTextWriter into memory and decodes the UTF-8 bytes to a string, printing any
 * exception and returning null. DeserializeObject encodes the string back to UTF-8, reads it with
 * DTDs prohibited and lets exceptions propagate.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using System.Linq;


namespace SOLRELIO.Util
{
    /// <summary>
    /// A class that  handle the Serialization and Desrialization of  the object which is 
    /// of type Generic.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Serializer<T>
    {
        public static string SerializeObject(T objectToSerialize)
        {
            try
            {
                string xmlString = null;
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs = new XmlSerializer(typeof(T));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xs.Serialize(xmlTextWriter, objectToSerialize);
                // The cast reads back the MemoryStream the writer was created over; it holds the
                // whole document.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                xmlString = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
                return xmlString;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Failure is marked by null here, not by an empty string as in
                // PortStatusList.ToXmlString.
                return null;
            }
        }

        public static T DeserializeObject(string pXmlizedString)
        {
            Guard.ArgumentNotNull(pXmlizedString, "pXmlizedString");

            XmlSerializer xs = new XmlSerializer(typeof(T));
            UTF8Encoding encoding = new UTF8Encoding();

            MemoryStream memoryStream = new MemoryStream(encoding.GetBytes(pXmlizedString));

            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            return (T)xs.Deserialize(XmlReader.Create(memoryStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
        }
    }
}

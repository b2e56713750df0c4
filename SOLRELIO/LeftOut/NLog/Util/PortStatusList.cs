/*
 * Turns a whole list of PortStatus entries into a UTF-8 XML string and back, using XmlSerializer
 * over an in-memory stream. ToXmlString decodes the serializer's bytes as text and turns any
 * failure into an empty string. ToPortStatusList encodes the text back to bytes and lets parse
 * errors propagate. The two private helpers do the UTF-8 conversion for each direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace SOLRELIO.Util
{
    public class PortStatusList : List<PortStatus> 
    {
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            Guard.ArgumentNotNull(characters, "characters");

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            String constructedString = encoding.GetString(characters);

            return (constructedString);
        }

        /// <summary>
        /// Converts Class to XML
        /// </summary>
        /// <param name="portStatusList"></param>
        /// <returns></returns>
        public static string ToXmlString(PortStatusList portStatusList)
        {
            Guard.CollectionNotNullOrEmpty(portStatusList, "portStatusList");

            string xmlString = null;

            // Only the serialization sits inside the try, so any exception here is printed to the
            // console and the caller gets string.Empty instead of XML.
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs = new XmlSerializer(typeof(PortStatusList));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

                xs.Serialize(xmlTextWriter, portStatusList);

                // BaseStream is the MemoryStream the writer was created over, read back here to
                // get the serialized bytes.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xmlString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                xmlString = string.Empty;
            }

            return xmlString;
        }

        private static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            Guard.ArgumentNotNullOrEmptyString(pXmlString, "pXmlString");

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            Byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }

        /// <summary>
        /// Converts XML to Class
        /// </summary>
        /// <param name="xmlizedString"></param>
        /// <returns></returns>
        public static PortStatusList ToPortStatusList(string xmlizedString)
        {
            PortStatusList generictemplate = null;

            XmlSerializer xs = new XmlSerializer(typeof(PortStatusList));
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlizedString));
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            // The reader refuses DTDs and resolves no external resources, so XML containing a
            // DOCTYPE throws; this method catches no exception.
            generictemplate = (PortStatusList)xs.Deserialize(XmlReader.Create(memoryStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));

            return generictemplate;
        }
    }
}

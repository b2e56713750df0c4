/*
 * List of PortStatus entries that converts to and from an XML string with XmlSerializer, going
 * through UTF-8 bytes in memory. ToXmlString writes the list into a MemoryStream and decodes the
 * bytes as text. ToPortStatusList encodes the string back into bytes and deserializes them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRELIO.Util
{
    public class PortStatusList : List<PortStatus>
    {
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            Guard.ArgumentNotNull(characters, "characters");
            UTF8Encoding uTF8Encoding = new UTF8Encoding();
            string @string = uTF8Encoding.GetString(characters);
            return @string;
        }

        public static string ToXmlString(PortStatusList portStatusList)
        {
            // This argument check runs before the try, so it is not covered by the catch below.
            Guard.CollectionNotNullOrEmpty(portStatusList, "portStatusList");
            string result;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PortStatusList));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlSerializer.Serialize(xmlTextWriter, portStatusList);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                result = PortStatusList.UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                result = string.Empty;
            }
            return result;
        }

        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            Guard.ArgumentNotNullOrEmptyString(pXmlString, "pXmlString");
            UTF8Encoding uTF8Encoding = new UTF8Encoding();
            byte[] bytes = uTF8Encoding.GetBytes(pXmlString);
            return bytes;
        }

        /// <summary>
        /// Unlike ToXmlString, this method catches nothing: malformed XML makes Deserialize throw
        /// InvalidOperationException to the caller.
        /// </summary>
        public static PortStatusList ToPortStatusList(string xmlizedString)
        {
            PortStatusList result = null;
            byte[] buffer = StringToUTF8ByteArray(xmlizedString);
            result = (PortStatusList)(new XmlSerializer(typeof(PortStatusList)).Deserialize(new MemoryStream(buffer)));
            return result;
        }
    }

}

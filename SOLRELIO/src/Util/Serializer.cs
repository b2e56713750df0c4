/*
 * Converts objects of reference type T to and from XML text with XmlSerializer. Both methods catch
 * exceptions and print them to the console. After a failure, Serialize returns the text captured
 * so far and Deserialize returns null, the same results a null object or an empty string gives.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRELIO.Util
{
    public class Serializer<T> where T : class
    {
        public static string Serialize(T objectToSerialize)
        {
            string result = string.Empty;
            string serialized;
            try
            {
                if (objectToSerialize == null)
                {
                    serialized = result;
                }
                else
                {
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                        {
                            // This uses the object's runtime type, so an instance of a subclass
                            // gets its own root element name. Deserialize, which reads with
                            // typeof(T) of the base, then rejects that root and returns null.
                            XmlSerializer xmlSerializer = new XmlSerializer(objectToSerialize.GetType());
                            xmlSerializer.Serialize(xmlWriter, objectToSerialize);
                            result = stringWriter.ToString();
                            xmlWriter.Close();
                        }
                        stringWriter.Close();
                    }
                    serialized = result;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                serialized = result;
            }
            return serialized;
        }

        public static T Deserialize(string serializedData)
        {
            T result = default(T);
            // A null or empty string returns null without attempting to parse it.
            if (string.IsNullOrEmpty(serializedData))
            {
                result = default(T);
                return result;
            }
            try
            {
                using (XmlReader xmlReader = XmlReader.Create(new StringReader(serializedData)))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    object obj = xmlSerializer.Deserialize(xmlReader);
                    if (obj != null)
                    {
                        result = (obj as T);
                    }
                    xmlReader.Close();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            return result;
        }
    }
}

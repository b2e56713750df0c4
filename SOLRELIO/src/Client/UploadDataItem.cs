namespace SOLRELIO.Client
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.IO;
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class UploadDataItem : INotifyPropertyChanged
    {
        
        private string nameField;
        
        private static System.Xml.Serialization.XmlSerializer serializer;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                if ((this.nameField == null || !this.nameField.Equals(value)))
                {
                    this.nameField = value;
                    this.OnPropertyChanged("name");
                }
            }
        }

        private static System.Xml.Serialization.XmlSerializer Serializer 
        {
            get 
            {
                if ((serializer == null)) 
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(UploadDataItem));
                }
                return serializer;
            }
        }

        /// <summary>
        /// Notifies clients of the change of a property state.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    
        /// <summary>
        /// Notifies clients of a change in the value of a property state.
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName) 
        {
            if ((this.PropertyChanged != null)) 
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Serializes current UploadDataItem object into an XML document
        /// </summary>
        /// <returns>string XML value</returns>
        public virtual string Serialize()
        {
            StreamReader xmlReader = null;
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                Serializer.Serialize(stream,this);
                stream.Seek(0, SeekOrigin.Begin);
                xmlReader = new StreamReader(stream);
                return xmlReader.ReadToEnd();
            }
            finally
            {
                if (xmlReader != null) xmlReader.Dispose();
                if (stream != null) stream.Dispose();
            }
        }
    
        /// <summary>
        /// Deserializes workflow markup into an UploadDataItem object
        /// </summary>
        /// <param name="xml">string workflow markup to deserialize</param>
        /// <param name="obj">Output UploadDataItem object</param>
        /// <param name="exception">output Exception value if deserialize failed</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool Deserialize(string xml, out UploadDataItem obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;   
            }
        }

        public static bool Deserialize(string xml, out UploadDataItem obj)
        {
            System.Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        public static UploadDataItem Deserialize(string xml)
        {
            StringReader xmlReader = null;
            try
            {
                xmlReader = new StringReader(xml);
                return ((UploadDataItem)(Serializer.Deserialize(System.Xml.XmlReader.Create(xmlReader))));
            }
            finally
            {
                if (xmlReader != null) xmlReader.Dispose();
            }
        }

        public static UploadDataItem Deserialize(System.IO.Stream s)
        {
            return ((UploadDataItem)(Serializer.Deserialize(s)));
        }
    
        /// <summary>
        /// Serializes current UploadDataItem object into file
        /// </summary>
        /// <param name="fileName">full path of outupt xml file</param>
        /// <param name="exception">output Exception value if failed</param>
        /// <returns>true if can serialize and save into file; otherwise, false</returns>
        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            exception = null;
            try
            {
                SaveToFile(fileName);
                return true;
            }
            catch (System.Exception e)
            {
                exception = e;
                return false;
            }
        }
    
        public virtual void SaveToFile(string fileName)
        {
            StreamWriter stream = null;
            try
            {
                string xmlString = Serialize();
                System.IO.FileInfo xmlFile = new System.IO.FileInfo(fileName);
                stream = xmlFile.CreateText();
                stream.WriteLine(xmlString);
                stream.Close();
            }
            finally
            {
                if (stream != null) stream.Dispose();
            }
        }

        /// <summary>
        /// Deserializes xml markup from file into an UploadDataItem object
        /// </summary>
        /// <param name="fileName">string xml file to load and deserialize</param>
        /// <param name="obj">Output UploadDataItem object</param>
        /// <param name="exception">output Exception value if deserialize failed</param>
        /// <returns>true if this XmlSerializer can deserialize the object; otherwise, false</returns>
        public static bool LoadFromFile(string fileName, out UploadDataItem obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = LoadFromFile(fileName);       
                return true;
            }
            catch (System.Exception e)
            {
                exception = e;
                return false;
            }
        }
    
        public static bool LoadFromFile(string fileName, out UploadDataItem obj)
        {
             System.Exception exception = null; 
            return LoadFromFile(fileName, out obj, out exception);
        }
    
        public static UploadDataItem LoadFromFile(string fileName)
        {
            FileStream file = null;
            StreamReader sr = null;
            try
            {
                file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(file);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                file.Close();
                return Deserialize(xmlString);
            }
            finally
            {
                if (file != null) file.Dispose();
                if (sr != null) sr.Dispose();
            }
        }
    }
}

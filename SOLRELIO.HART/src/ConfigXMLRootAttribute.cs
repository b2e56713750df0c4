using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Names the XML root element a configuration class is read from, its schema file and the
    /// collection type of its entries.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigXMLRootAttribute : Attribute
    {
        public ConfigXMLRootAttribute(string name, string schema, Type collectionType)
        {
            Name = name;
            Schema = schema;
            CollectionType = collectionType;
        }

        public string Name { get; private set; }

        public string Schema { get; private set; }

        public Type CollectionType { get; private set; }
    }
}

/*
 * Pairs a counter parameter's name with its last accepted integer value, for ConfigChangeManager's
 * serialized counter map.
 */
using SOLRELIO.Data;
using System.Xml.Serialization;


namespace SOLRELIO.Client
{
    public class ConfigCounterParameter
    {
        public string Name { get; set; }
        public int Value { get; set; }
    }
}

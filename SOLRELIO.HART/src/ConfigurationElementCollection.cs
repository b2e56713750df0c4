namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A configuration element that holds a collection of elements (its children).
    /// </summary>
    public class ConfigurationElementCollection : ConfigurationElement
    {
    }
}

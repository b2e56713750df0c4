namespace SOLRELIO.Configuration
{
    /// <summary>
    /// One node of a parsed configuration: a configuration, a section or an element definition.
    /// Each node has a name, a parent, the reader depth it was read at and ordered children that
    /// can be looked up by name.
    /// </summary>
    public interface IConfigurationElement
    {
        /// <summary>
        /// Name the node is looked up by in its parent.
        /// </summary>
        string Name { get; set; }

        IConfigurationElement Parent { get; set; }

        /// <summary>
        /// Depth of the XML node this element was read from; the parser uses it to find the parent
        /// of the following nodes.
        /// </summary>
        int Depth { get; set; }

        /// <summary>
        /// Child elements in document order.
        /// </summary>
        ReadOnlyObservableConfigurationElementCollection Children { get; }

        /// <summary>
        /// Placement of the element among its siblings when it is added by the parser.
        /// </summary>
        bool InsertAtBeginning { get; set; }

        bool InsertAtEnd { get; set; }

        string InsertAfter { get; set; }

        string InsertBefore { get; set; }

        int GetElementCount();

        bool ContainsElement(string name);

        IConfigurationElement GetElement(string name);

        void AddElement(IConfigurationElement element);

        void InsertElement(int index, IConfigurationElement element);

        void RemoveElement(string name);
    }
}

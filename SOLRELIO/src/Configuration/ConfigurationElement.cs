using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Base of every node of a parsed configuration. Holds the name, the parent, the reader depth
    /// and the ordered children, and finds children by name.
    /// Serializable because template insertion clones elements through ObjectCopier; the parent
    /// link is not copied, the parser sets it again on the clone.
    /// </summary>
    [Serializable]
    public class ConfigurationElement : IConfigurationElement, IDisposable
    {
        #region Private Variables

        private string _Name;
        [NonSerialized]
        private IConfigurationElement _Parent;
        private int _Depth;
        private bool _InsertAtBeginning;
        private bool _InsertAtEnd;
        private string _InsertAfter;
        private string _InsertBefore;
        private ObservableCollection<IConfigurationElement> _Children = new ObservableCollection<IConfigurationElement>();
        [NonSerialized]
        private ReadOnlyObservableConfigurationElementCollection _ReadOnlyChildren;
        /// <summary>
        /// Children by name, built on the first lookup after the children or their names changed.
        /// The first child with a name wins.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, IConfigurationElement> _NameIndex;

        #endregion

        #region Constructor

        public ConfigurationElement()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// The name attribute. An element read without one is known by its default name (for an
        /// element definition, its tag or typeof name).
        /// </summary>
        [ConfigXMLField("name")]
        public string Name
        {
            get { return _Name ?? DefaultName; }
            set
            {
                _Name = value;
                OnNameChanged();
            }
        }

        public IConfigurationElement Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        public int Depth
        {
            get { return _Depth; }
            set { _Depth = value; }
        }

        public ReadOnlyObservableConfigurationElementCollection Children
        {
            get
            {
                if (_ReadOnlyChildren == null)
                {
                    _ReadOnlyChildren = new ReadOnlyObservableConfigurationElementCollection(_Children);
                }
                return _ReadOnlyChildren;
            }
        }

        [ConfigXMLField("insertAtBeginning")]
        public bool InsertAtBeginning
        {
            get { return _InsertAtBeginning; }
            set { _InsertAtBeginning = value; }
        }

        [ConfigXMLField("insertAtEnd")]
        public bool InsertAtEnd
        {
            get { return _InsertAtEnd; }
            set { _InsertAtEnd = value; }
        }

        /// <summary>
        /// Name of the sibling this element is placed after.
        /// </summary>
        [ConfigXMLField("insertAfter")]
        public string InsertAfter
        {
            get { return _InsertAfter; }
            set { _InsertAfter = value; }
        }

        /// <summary>
        /// Name of the sibling this element is placed before.
        /// </summary>
        [ConfigXMLField("insertBefore")]
        public string InsertBefore
        {
            get { return _InsertBefore; }
            set { _InsertBefore = value; }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Name used when no name attribute was read.
        /// </summary>
        protected virtual string DefaultName
        {
            get { return null; }
        }

        /// <summary>
        /// The parent finds its children by name, so it must index them again after a rename.
        /// </summary>
        protected void OnNameChanged()
        {
            ConfigurationElement parent = _Parent as ConfigurationElement;
            if (parent != null)
            {
                parent._NameIndex = null;
            }
        }

        /// <summary>
        /// Drops all children.
        /// </summary>
        protected void RemoveAllElements()
        {
            _Children.Clear();
            _NameIndex = null;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Children in document order.
        /// </summary>
        public ReadOnlyObservableConfigurationElementCollection GetChildren()
        {
            return Children;
        }

        public int GetElementCount()
        {
            return _Children.Count;
        }

        public bool ContainsElement(string name)
        {
            return GetElement(name) != null;
        }

        /// <summary>
        /// Returns the child with this name, or null.
        /// </summary>
        public IConfigurationElement GetElement(string name)
        {
            if (name == null)
            {
                return null;
            }

            // Read once: a change on another thread may drop the index meanwhile.
            Dictionary<string, IConfigurationElement> index = _NameIndex;
            if (index == null)
            {
                index = new Dictionary<string, IConfigurationElement>();
                foreach (IConfigurationElement child in _Children)
                {
                    string childName = child.Name;
                    if (childName != null && !index.ContainsKey(childName))
                    {
                        index[childName] = child;
                    }
                }
                _NameIndex = index;
            }

            IConfigurationElement element = null;
            index.TryGetValue(name, out element);
            return element;
        }

        /// <summary>
        /// Appends the element. Names may repeat (the parameters of a frame, say); lookups find the
        /// first child with a name, and a later file changes an element through refine.
        /// </summary>
        public void AddElement(IConfigurationElement element)
        {
            element.Parent = this;
            _Children.Add(element);
            _NameIndex = null;
        }

        /// <summary>
        /// Inserts the element at the index; an index past the end appends it.
        /// </summary>
        public void InsertElement(int index, IConfigurationElement element)
        {
            element.Parent = this;

            if (index < 0)
            {
                index = 0;
            }
            if (index > _Children.Count)
            {
                index = _Children.Count;
            }
            _Children.Insert(index, element);
            _NameIndex = null;
        }

        public void RemoveElement(string name)
        {
            IConfigurationElement element = GetElement(name);
            if (element != null)
            {
                _Children.Remove(element);
                _NameIndex = null;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An element holds no resources of its own; elements are shared by everything that read
        /// them, so disposing one leaves its values and children in place.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _NameIndex = null;
            }
        }

        #endregion
    }
}

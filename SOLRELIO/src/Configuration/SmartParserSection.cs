using System;
using System.Collections.Generic;
using System.Reflection;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

/// <summary>Namespace defining the Configuration classes</summary>
namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Class which defines the section to parse/create the elements defined in the configuration node.
    /// </summary>
    public class SmartParserSection : Section
    {	
		#region Constructors
        /// <summary>
        /// Constructor which takes Section name , Configuration and Logger instance
        /// </summary>
        /// <param name="name"></param>
        /// <param name="configuration"></param>
        /// <param name="logger"></param>
        public SmartParserSection(string name, IConfiguration configuration, ILogger logger)
            : base(name, configuration, logger)
        {
            // The base constructor may already set a logger; this replaces the field initializer's
            // class logger with the one the caller passes, so all section errors go to the
            // caller's log.
            _Log = logger;
		}
		#endregion

        #region Protected Methods

        /// <summary>
        /// Helper method which creates the element definition for the passed typeof attribute.
        /// </summary>
        /// <param name="typeOf">The typeOf attribute to create the element definition</param>
        /// <returns>IElement definition interface object </returns>
        private IConfigurationElement CreateElementDefinition(string typeOf)
        {
            // Type lookup follows a fixed chain: the type section must exist, hold an entry for
            // typeOf, that entry must be an ElementTypeDefinition, and it must name a target type.
            // Each missing link logs and throws.
            Guard.StringNotNullOrEmpty(typeOf, "typeOf");

            IConfigurationElement element = null;
            // The configurationElementTypeSection must have been processed before any section that
            // uses typeof, otherwise every add, refine and instruction tag fails here.
            Section configurationElementTypeNode = _Configuration.GetSection("configurationElementTypeSection");
            if (configurationElementTypeNode == null)
            {
                _Log.Error("could not find configurationElementTypeSection section in the configuration file");
                throw new Exception("Could not find section for type definition for the " + typeOf + " element ");
            }

            if(configurationElementTypeNode.ContainsElement(typeOf) == false)
            {
                _Log.Error("Could not find typeof attribute definition for the " + typeOf + " element ");			
                throw new Exception("Could not find type definition for the " + typeOf + " element ");
            }

            ElementTypeDefinition elementTypeDefinition = configurationElementTypeNode.GetElement(typeOf) as ElementTypeDefinition ;
            if (elementTypeDefinition == null)
            {								
                _Log.Error("Could not find element definition for the " + typeOf + " element ");
                throw new Exception("Could not find type definition for the " + typeOf + " element ");			
            }

            if (elementTypeDefinition.TargetType == null)
            {                   
                _Log.Error("Could not find class definition for the " + typeOf + " element ");
                throw new Exception("Could not find target type definition for the " + typeOf + " element ");
            }
            try
            {
                // A fresh container is built for every element, so no instance is shared between
                // elements; each call yields a new object of the target type.
                InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
                container.AddComponent("type", elementTypeDefinition.TargetType);
                // The target type must derive from ElementDefinition or resolution fails, which is
                // logged and rethrown with only the type name; the inner exception is not kept.
                element = container.Resolve<ElementDefinition>("type");
            }
            catch (Exception ex)
            {
                _Log.Error("Error while create instance for " + typeOf + " element " + ex);
                throw new Exception("Could not create type definition for the " + elementTypeDefinition.TargetType);
            }

            return element;
        }

        /// <summary>
        /// Helper to function to extract/parse element attributes from the supplied configXmlReader into the specified configuration element.
        /// </summary>
        /// <param name="configXmlReader">The configXmlReader class which contains the node attributes</param>
        /// <param name="configurationElement">The configuraton element which holds all the properties specified in ConfigXmlField attribute</param>
        private void ExtractElementDefinition(ConfigXmlReader configXmlReader, IConfigurationElement configurationElement)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");
            Guard.ArgumentNotNull(configurationElement, "configurationElement");

            // This variable is not read anywhere in this method.
            ConfigurationElement configElementDefinition = configurationElement as ConfigurationElement;

            Type currentType = configurationElement.GetType();

            // Walks every attribute on the current node. Attributes with no property carrying a
            // matching ConfigXMLField name are skipped without error.
            if (configXmlReader.MoveToFirstAttribute())
            {
                do
                {
                    #region Find the Custom attribute mapped to the current node attribute

                    // The cache is keyed first by element type, then by attribute name, so
                    // reflection over properties runs once per type and attribute pair rather than
                    // once per node.
                    if (!_TypePropertyDictionary.ContainsKey(currentType))
                    {
                        // Initialize the Dictionary
                        _TypePropertyDictionary[currentType] = new Dictionary<string, PropertyInfo>();
                    }
                    Dictionary<string, PropertyInfo> propertyDictionaryByType = _TypePropertyDictionary[currentType];

                    string currentAttributeName = configXmlReader.Name;                    

                    // A name with no matching property is not cached, so the property scan repeats
                    // each time that attribute appears on this type. Only the first ConfigXMLField
                    // on a property is compared, and the first matching property wins.
                    if (!propertyDictionaryByType.ContainsKey(currentAttributeName))
                    {
                        foreach (PropertyInfo propertyInfo in currentType.GetProperties())
                        {
                            ConfigXMLFieldAttribute[] attribs = propertyInfo.GetCustomAttributes(typeof(ConfigXMLFieldAttribute), false) as ConfigXMLFieldAttribute[];
                            
                            if ((attribs == null) || (attribs.Length < 1))
                                continue;

                            if (currentAttributeName == attribs[0].Name)
                            {
                                propertyDictionaryByType[currentAttributeName] = propertyInfo;
                                break ;
                            }
                        }
                    }
                    
                    #endregion

                    if (propertyDictionaryByType.ContainsKey(currentAttributeName))
                    {
                        PropertyInfo property = propertyDictionaryByType[currentAttributeName];
                    
                        if (property != null)
                        {
                            //Typecast incoming node value for int and bool and pass the actual value to the property argument
                            if (property.PropertyType.Equals(typeof(System.Int32)))
                            {
                                // Convert.ToInt32 throws FormatException on non-numeric text, for
                                // example "abc"; the exception reaches the per-node catch in Parse
                                // and that node is dropped.
                                Int32 int32Value = Convert.ToInt32(configXmlReader.Value);
                                property.SetValue(configurationElement, int32Value, null);
                            }
                            else if (property.PropertyType.Equals(typeof(System.Boolean)))
                            {
                                // Convert.ToBoolean accepts only "True" or "False" in any case;
                                // "1" or "yes" throws.
                                Boolean boolValue = Convert.ToBoolean(configXmlReader.Value);
                                property.SetValue(configurationElement, boolValue, null);
                            }
                            else
                            {
                                property.SetValue(configurationElement, configXmlReader.Value, null);
                            }
                        }
                    }
                }
                while (configXmlReader.MoveToNextAttribute());

                //Move back to the element node now
                configXmlReader.MoveToElement();
            }
        }

        /// <summary>
        /// Helper to function to extract/parse element attributes from the supplied configXmlReader into the specified configuration element.
        /// </summary>
        /// <param name="configXmlReader">The configXmlReader class which contains the node attributes</param>
        /// <param name="configurationElement">The configuraton element which holds all the properties specified in ConfigXmlField attribute</param>
        private void ExtractElementDefinitionByProperties(ConfigXmlReader configXmlReader, IConfigurationElement configurationElement)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");
            Guard.ArgumentNotNull(configurationElement, "configurationElement");

            ConfigurationElement configElementDefinition = configurationElement as ConfigurationElement;

            Type currentType = configurationElement.GetType();

            PropertyInfo[] properties = currentType.GetProperties();

            foreach (PropertyInfo targetProperty in properties)
            {
                object[] attribs = targetProperty.GetCustomAttributes( typeof(ConfigXMLFieldAttribute), false);
                ConfigXMLFieldAttribute[] config = attribs as ConfigXMLFieldAttribute[];
                
                if((config == null) || (config.Length < 1))
                    continue;

                // Now we have got the property for the required attribute
                string attributeName = config[0].Name;
                string attributeValue = configXmlReader.GetAttribute(attributeName);
    
                if (!string.IsNullOrEmpty(attributeValue))
                {
                    // Convert the value to the target component property type
                    Type propertyType = targetProperty.PropertyType;
                    if (propertyType.Equals(typeof(System.Int32)))
                    {
                        Int32 int32Value = Convert.ToInt32(attributeValue);
                        targetProperty.SetValue(configurationElement, int32Value, null);
                    }
                    else if (propertyType.Equals(typeof(System.Boolean)))
                    {
                        Boolean boolValue = Convert.ToBoolean(attributeValue);
                        targetProperty.SetValue(configurationElement, boolValue, null);
                    }
                    else
                    {
                        targetProperty.SetValue(configurationElement, attributeValue, null);
                    }
                }
            }
        }

        /// <summary>
        /// Helper function which adds the supplied ElementDefinition to its parent configuration element.
        /// </summary>
        /// <param name="parentConfigurationElement">The Configuration element which is a Parent for the supplied Configuraton element.</param>
        /// <param name="configurationElement"></param>
        protected void _AddElementToParent(IConfigurationElement parentConfigurationElement, IConfigurationElement configurationElement)
        {
            //Check before or after operation ,If specified add to relative location
            int index = parentConfigurationElement.GetElementCount();

            if (configurationElement.InsertAtBeginning == true)
            {
                parentConfigurationElement.InsertElement(0, configurationElement);
                return;
            }

            if (configurationElement.InsertAtEnd == true)
            {
                parentConfigurationElement.InsertElement(parentConfigurationElement.GetElementCount(), configurationElement);
                return;
            }

            // InsertAfter only applies when the named sibling exists; otherwise the later rules or
            // the default append are used.
            if (!string.IsNullOrEmpty(configurationElement.InsertAfter) && parentConfigurationElement.ContainsElement(configurationElement.InsertAfter))
            {
                IConfigurationElement element = parentConfigurationElement.GetElement(configurationElement.InsertAfter);
                if (element != null)
                {
                    int indexOf = parentConfigurationElement.Children.IndexOf(element);
                    if (indexOf >= 0)
                    {
                        // found the element. Set index to the subsequent element
                        index = indexOf + 1;
                    }
                }

                // If the sibling is not found in Children, index stays at the child count and the
                // element is appended.
                parentConfigurationElement.InsertElement(index, configurationElement);
                return;
            }
            if (!string.IsNullOrEmpty(configurationElement.InsertBefore) && parentConfigurationElement.ContainsElement(configurationElement.InsertBefore))
            {
                IConfigurationElement element = parentConfigurationElement.GetElement(configurationElement.InsertBefore);
                if (element != null)
                {
                    int indexOf = parentConfigurationElement.Children.IndexOf(element);
                    // The new index is the sibling's index, so the new element lands directly
                    // before the sibling, which shifts one place later. A sibling at 0 gives index 0.
                    index = (indexOf > 0) ? indexOf : 0;
                }
                parentConfigurationElement.InsertElement(index, configurationElement);
                return;
            }

            // Default case - add this element to the end of the parent
            parentConfigurationElement.AddElement(configurationElement);
        }

        /// <summary>
        /// Resets Parent for the element and its whole subtree, so a cloned tree points at the
        /// clone and its new parent rather than at the template's nodes.
        /// </summary>
        protected void AssignParent(IConfigurationElement parent, IConfigurationElement element)
        {
            element.Parent = parent;

            // Assign recursively its the children instances to the new parent
            foreach (IConfigurationElement childElement in element.Children)
            {
                AssignParent(element, childElement);
            }
        }

        /// <summary>
        /// The template is cloned before insertion, so later edits to the inserted copy do not
        /// change the template and the same template can be inserted many times.
        /// </summary>
        protected void InsertFromTemplate(IConfigurationElement parent, ConfigurationElement templateElement)
        {
            // create a clone from the template
            ConfigurationElement cloned = ObjectCopier.Clone(templateElement);

            // Parents must be set before placement, since the clone still carries the template's
            // parent references.
            AssignParent(parent, cloned);

            // insert it into parents children list
            _AddElementToParent(parent, cloned);
        }
       
        /// <summary>
        /// Method which parses the configXmlReader and calls a method to create Elements for it.
        /// </summary>
        /// <param name="rootConfigurationElement">The root element for this Section </param>
        /// <param name="configXmlReader">The configXmlReader instance to read the configuration node</param>
        private void Parse(IConfigurationElement rootConfigurationElement, ConfigXmlReader configXmlReader)
        {
            // Builds the tree from the reader with a depth-based parent stack. Each start element
            // is attached to the nearest earlier element with a smaller reader depth.
            Guard.ArgumentNotNull(rootConfigurationElement, "rootConfigurationElement");
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");


            IConfigurationElement parentConfigurationElement = rootConfigurationElement;
            IConfigurationElement currentElement = null;

            try
            {
                // start read now
                while (configXmlReader.Read())
                {
                    // Errors are caught per node, so one bad node is logged and skipped while
                    // parsing goes on with the next node. Its children may then attach to an
                    // earlier element.
                    try
                    {
                        if (!configXmlReader.IsStartElement())
                        {
                            continue;
                        }

                        string typeOf = configXmlReader.GetAttribute("typeof");
                        string name = configXmlReader.GetAttribute("name");
                        string nodeName = configXmlReader.Name;

                        // For add, refine and remove a missing typeof is an error; for other tags
                        // the tag name itself is used as the type.
                        if (nodeName == "add" || nodeName == "refine" || nodeName == "remove")
                        {
                            // for "add", "refine", and "remove" directives, typeof attribute is mandatory
                            if (string.IsNullOrEmpty(typeOf))
                            {
                                _Log.Error("element " + name + "'s typeof attribute is missing" +
                                    string.Format("File : {0} Line {1}", configXmlReader.Filename, configXmlReader.LineNumber));
                                throw new Exception("typeof for the element " + name + " is null");
                            }
                        }

                        if (currentElement != null)
                        {
                            int currentNodeDepth = configXmlReader.Depth;

                            //Fetch the parent for the currentNode. The current depth is always less than that of parent
                            parentConfigurationElement = currentElement;

                            // Walks up from the last created element until an element shallower
                            // than the current node is found. For example, a node at depth 3 after
                            // an element at depth 3 attaches to that element's parent at depth 2.
                            while ((parentConfigurationElement != null) && (parentConfigurationElement.Depth >= configXmlReader.Depth))
                            {
                                parentConfigurationElement = parentConfigurationElement.Parent;
                            }

                            // A null here means no ancestor is shallower than this node, which
                            // happens when the node sits at or above the section's own depth.
                            if (parentConfigurationElement == null)
                            {
                                _Log.Error("Nil Parent object in parsing..");
                                throw new Exception("Invalid PArsing or XML file ");
                            }
                        }
                                               
                        switch (configXmlReader.Name)
                        {                    
                            #region Insert Operator
                            // Insert does not change currentElement, so elements after it keep
                            // attaching relative to the last created element. It is skipped
                            // silently if there is no current element, no templateSection or no
                            // template with this name.
                            case "insert":
                                {
                                    //Check whether current element is an element definition. No need to validate late as 
                                    //we are already gettting type from the current element
                                    ConfigurationElement insertDefinition = currentElement as ConfigurationElement;
                                    if (insertDefinition == null)
                                    {
                                        break;
                                    }

                                    // Retrieve the section which contains the template definitions
                                    Section templateSection = _Configuration.GetSection("templateSection");
                                    if (templateSection == null)
                                    {
                                        break;
                                    }

                                    //Get the element according to name from the section
                                    ConfigurationElement templateElement = templateSection.GetElement(name) as ConfigurationElement;
                                    if (templateElement == null)
                                    {
                                        break;
                                    }
                                    // insert template into parent
                                    InsertFromTemplate(parentConfigurationElement, templateElement);

                                    break;
                                }
                            #endregion
                            #region Add Operator
                            case "add":
                                {
                                    currentElement = CreateElementDefinition(typeOf);
                                    currentElement.Parent = parentConfigurationElement;
                                    currentElement.Depth = configXmlReader.Depth;
                                    ExtractElementDefinition(configXmlReader, currentElement);

                                    // Add this node to the parent
                                    parentConfigurationElement.ContainsElement(currentElement.Name);
                                    _AddElementToParent(parentConfigurationElement, currentElement);

                                    // The current node becomes Parent
                                    parentConfigurationElement = currentElement;

                                    break;
                                }
                            #endregion
                            #region Refine Operator
                            case "refine":
                                {
                                    // Refine reuses an existing child by name and only overwrites
                                    // the attributes present on this node; other properties keep
                                    // their earlier values.
                                    if (parentConfigurationElement == null)
                                    {
                                        break;
                                    }

                                    if (parentConfigurationElement.ContainsElement(name))
                                    {
                                        currentElement = parentConfigurationElement.GetElement(name);
                                        ExtractElementDefinition(configXmlReader, currentElement);

                                        // The current node becomes Parent
                                        parentConfigurationElement = currentElement;
                                    }
                                    else
                                    {
                                        _Log.Debug("Element " + name + " is not defined before but refined in " + configXmlReader.Filename + " at " + configXmlReader.LineNumber);
                                        
                                        // If component does not exist create it and then refine it
                                        currentElement = CreateElementDefinition(typeOf);
                                        currentElement.Parent = parentConfigurationElement;
                                        currentElement.Depth = configXmlReader.Depth;
                                        ExtractElementDefinition(configXmlReader, currentElement);
                                        parentConfigurationElement.AddElement(currentElement);

                                        // The current node becomes Parent
                                        parentConfigurationElement = currentElement;
                                    }

                                    break;
                                }
                            #endregion
                            #region Remove Operator
                            case "remove":
                                {
                                    // Remove only acts on the resolved parent's direct children; a
                                    // missing name is logged at debug level and ignored.
                                    if (parentConfigurationElement != null && parentConfigurationElement.ContainsElement(name))
                                    {
                                        parentConfigurationElement.RemoveElement(name);
                                    }
                                    else
                                    {
                                        _Log.Debug("Element " + name + " is not defined before but removed in " + configXmlReader.Filename + " at " + configXmlReader.LineNumber);
                                    }

                                    break;
                                }
                            #endregion
                            #region Intructions aside from Add/Remove/Refine/Insert are treated as Add operator
                            // Any other tag name must itself be registered in
                            // configurationElementTypeSection, or CreateElementDefinition throws
                            // and the node is skipped.
                            default:
                                {                                    
                                    // These are Instruction Tags
                                    currentElement = this.CreateElementDefinition(configXmlReader.Name);
                                    currentElement.Parent = parentConfigurationElement;
                                    currentElement.Depth = configXmlReader.Depth;
                                    ExtractElementDefinition(configXmlReader, currentElement);

                                    // Add this node to the parent
                                    parentConfigurationElement.ContainsElement(currentElement.Name);
                                    this._AddElementToParent(parentConfigurationElement, currentElement);

                                    // Elements other then Add/Refine/Remove operators are kept at the type node
                                    ElementDefinition elementDefinition = currentElement as ElementDefinition;
                                    if (elementDefinition != null)
                                    {
                                        // TypeOf is set after attribute extraction, so the tag
                                        // name overrides any typeof attribute on an instruction
                                        // tag.
                                        elementDefinition.TypeOf = configXmlReader.Name;
                                    }

                                    // The current node becomes Parent
                                    parentConfigurationElement = currentElement;

                                    break;
                                }
                            #endregion
                        }                        
                    }
                    catch (Exception ex)
                    {
                        _Log.Error("Error in Reading Config XML:" + ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error(string.Format("Parsing {0} on section {1} at line {2}",
                                                    configXmlReader.Filename,
                                                    this.Name, configXmlReader.LineNumber ) + ex);
            }
        }
        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Method which creates a rootconfiguration element and calls other method to parse/create its child elements.
        /// </summary>
        /// <param name="configXmlReader">The configXmlReader instance to read the configuration node</param>
        public override void Process(ConfigXmlReader configXmlReader)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

            Section rootSection = null;

            if (_Configuration.HasSection(Name))
            {
                rootSection = _Configuration.GetSection(Name);
            }
            else
            {
                rootSection = this;
                _Configuration.AddSection(rootSection);
            }
            
            try
            {
                // The section's depth is taken before the first Read so that top-level children,
                // which are one level deeper, resolve to this section as parent.
                rootSection.Depth = configXmlReader.Depth;             
                configXmlReader.Read();
                this.Parse(rootSection, configXmlReader);
            }
            catch (Exception ex)
            {
                _Log.Error("Error while parsing section " + this.Name + ex);
            }    
        }

        //Dispose the section instance.
        protected override void Dispose(bool disposing)
        {          
            // After disposal the property cache is null, so parsing with this instance again would
            // fail.
            if (disposing && (_TypePropertyDictionary != null))
            {
                foreach (var item in _TypePropertyDictionary)
                {
                    var propertyDictionary = item.Value;

                    if (propertyDictionary != null)
                    {
                        foreach (var propertyEntry in propertyDictionary)
                        {
                            var propertyInfo = propertyEntry.Value;

                            if (propertyInfo != null)
                            {
                                propertyInfo = null;
                            }
                        }

                        propertyDictionary.Clear();
                        propertyDictionary = null;
                    }

                }

                _TypePropertyDictionary.Clear();
                _TypePropertyDictionary = null;
            }

            //Ask base class to perform its cleanup
            base.Dispose(disposing);
        }
        #endregion

        #region protected members
        /// <summary>
        /// Holds the properties for the section type and its attribute name mapped to a property.
        /// </summary>
        protected Dictionary<Type, Dictionary<string, PropertyInfo>> _TypePropertyDictionary = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        /// <summary>
        /// Instance of Logger for the SectionParserBase class
        /// </summary>
        protected ILogger _Log = new Util.Logger(NLog.LogManager.GetCurrentClassLogger());    
        #endregion
    }
}

using System;
namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Serializable is needed because template insertion clones elements through ObjectCopier.
    /// </summary>
    [Serializable]
    public class TypeDefinition : ElementDefinition
    {       

        #region Constructor 
        /// <summary>
        /// Constructor for TypeDefinition
        /// </summary>
        public TypeDefinition() 
		{  
		}
		#endregion		
    }

    /// <summary>
    /// Attribute Class to hold the field Information of a definition
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigXMLFieldAttribute : Attribute
    {
               
        /// <summary>
        /// Holds the Name of the Attribute specified in ConfigXML file
        /// </summary>
        private string _Name;
        public string Name
        { 
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Constructor which takes the name of the attribute
        /// </summary>
        /// <param name="name">Name of the attribute to be set</param>
        public ConfigXMLFieldAttribute(string name)            
        {           
            _Name = name;
        }
    }   
}

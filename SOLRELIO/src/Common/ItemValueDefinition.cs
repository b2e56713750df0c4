using System;
using SOLRELIO.Configuration;
using SOLRELIO.Data;

namespace SOLRELIO.Common
{
    /// <summary>
    /// ItemDefinition Class which holds the Details of the ItemValue with references and any modifications.
    /// </summary>
    [Serializable]
    public class ItemValueDefinition : ElementDefinition
    {          
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public ItemValueDefinition()            
        {            
        }
		#endregion
    }

    /// <summary>
    /// IndexItemDefinition Class which holds iformation about indexed item
    /// </summary>
    [Serializable]
    public class IndexItemDefintion : ItemValueDefinition
    {
        #region Constructor
      

        /// <summary>
        /// Shared base for the linear and matrix indexed item definitions.
        /// </summary>
        public IndexItemDefintion()
        {
                        
        }
        #endregion
    }


    /// <summary>
    /// LinearIndexItemDefinition Class which holds the labels and values with references and any modifications.
    /// </summary>
    [Serializable]
    public class LinearIndexItemDefintion : IndexItemDefintion
    {
        #region Constructor
       

        /// <summary>
        /// Default constructor
        /// </summary>
        public LinearIndexItemDefintion()            
        {
            
        }
		#endregion
    }

    /// <summary>
    /// MatrixIndexItemDefinition Class which holds the labels and values with references and any modifications.
    /// </summary>
    [Serializable]
    public class MatrixIndexItemDefintion : IndexItemDefintion
    {
        #region Constructor
        

        /// <summary>
        /// Default constructor
        /// </summary>
        public MatrixIndexItemDefintion()
        {
           
        }
        #endregion
    }
}

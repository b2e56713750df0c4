using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// ItemDefinition Class which holds the Details of the UpDown ItemDefinition.
    /// </summary>
    [Serializable]
    public class UpDownItemDefinition : ElementDefinition
    {             
        #region Constructor
       
        /// <summary>
        /// Default constructor
        /// </summary>
        public UpDownItemDefinition()            
        {            
        }
		#endregion
    }
}

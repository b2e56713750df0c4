using System;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// ItemDefinition Class which holds the Details of the States with Labels and Values.
    /// </summary>
    [Serializable]
    public class StatesDefinition : ElementDefinition
    {      
        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public StatesDefinition()            
        {           
        }
		#endregion
    }
}

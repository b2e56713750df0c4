using System;
using SOLRELIO.Configuration;
using SOLRELIO.Data;

namespace SOLRELIO.Common
{
    /// <summary>
    /// ItemDefinition Class which holds the Details of the UpDown ItemDefinition.
    /// </summary>
    [Serializable]
    public class UpDownItemOrderDefinition : ElementDefinition
    {
        #region Public properties

        /// <summary>
        /// Parsed with Convert.ToInt32 from the XML attribute; a non-numeric value causes the whole
        /// element to be skipped.
        /// </summary>
        [ConfigXMLField("uploadOrder")]
        public int UploadOrder { get; set; }

        [ConfigXMLField("downloadOrder")]
        public int DownloadOrder { get; set; }
        #endregion

        #region Constructor
       
        /// <summary>
        /// Default constructor
        /// </summary>
        public UpDownItemOrderDefinition()            
        {
       
        }
		#endregion
    }
}

using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An operation run by a control: its Name and Value.
    /// </summary>
    [Serializable]
    public class OperationDefinition : ElementDefinition
    {
        #region Constructor

        public OperationDefinition()
        {
        }
        #endregion
    }
}

using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A validator. In validatorSection, Name and the Type of the validator class; under a variable,
    /// the Type names the validator of validatorSection and the subclasses carry its limits.
    /// </summary>
    [Serializable]
    public class ValidatorDefinition : ElementDefinition
    {
        #region Constructor

        public ValidatorDefinition()
        {
        }
        #endregion
    }
}

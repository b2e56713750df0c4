using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Evaluates the named conditions of the device configuration (conditionSection).
    /// </summary>
    public interface IConditionManager : IDisposable
    {
        /// <summary>
        /// Reads the variables the conditions depend on.
        /// </summary>
        void InitializeConditions();

        /// <summary>
        /// True when the named condition holds for the current variable values.
        /// </summary>
        bool IsConditionValid(string name);
    }
}

using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.Validators
{
    /// <summary>
    /// Checks a value the user entered. Device and Definition are set before isValid is called.
    /// </summary>
    public interface IValidator
    {
        IDevice Device { set; }

        ValidatorDefinition Definition { set; }

        void InitializeValidator();

        bool isValid(object value);
    }
}

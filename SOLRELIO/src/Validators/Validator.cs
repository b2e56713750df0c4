/*
 * Base for validators: a subclass receives its definition and device through write-only setters
 * and implements isValid, while InitializeValidator does nothing unless overridden.
 */
using SOLRELIO.Common;
using SOLRELIO.Network;
namespace SOLRELIO.Validators
{
    public abstract class Validator : IValidator
    {
        protected IDevice _Device;
        public abstract bool isValid(object value);

        public abstract ValidatorDefinition Definition { set; }

        public IDevice Device
        {
            set
            {
                _Device = value;
            }
        }

        public virtual void InitializeValidator()
        {

        }
    }
}

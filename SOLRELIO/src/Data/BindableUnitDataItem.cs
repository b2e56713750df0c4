/*
 * Data item whose formatted text is empty while it has no value and otherwise comes from the base
 * DataItem's formatting.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class BindableUnitDataItem : DataItem
    {
        public BindableUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Logger = logger;
        }

        public override string GetFormatedText()
        {
            // A null value returns an empty string and never reaches the base formatter.
            if (Value == null)
            {
                return string.Empty;
            }

            return base.GetFormatedText();
        }
    }
}

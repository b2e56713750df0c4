/*
 * Data item whose formatted text is empty while no value is set; otherwise the base formatting is
 * used.
 */
using NLog;

using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
    public class BindableUnitDataItem : DataItem
    {
        public BindableUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger) : base(dataItemDefinition, device, stringProvider, logger)
        {
            this.logger = logger;
        }

        public override string GetFormatedText()
        {
            // Returning early keeps a null value from reaching the base formatter.
            if (Value == null)
            { return string.Empty; }
            return base.GetFormatedText();
        }
    }
}

using System;
using System.Linq;
using System.Text;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    /// <summary>
    /// It represents an enumeration dataitem whose value is the localized label of the
    /// enumeration entry matching the related item value.
    /// </summary>
    public class BindablePVLabelDataItem : EnumDataItem
    {

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dataItemDefinition"></param>
        /// <param name="device"></param>
        /// <param name="stringProvider"></param>
        /// <param name="logger"></param>
        public BindablePVLabelDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Updates the value from the related item
        /// </summary>
        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            foreach (EnumItem enumeration in Enumeration)
            {
                if (enumeration.Value == null || itemValueResult.Value == null)
                {
                    _Logger.Error("Enumeration item value missing");
                    return;
                }
                int value=0 ;
                // An unparsable value leaves 0; TryParse's result is ignored.
                Int32.TryParse(itemValueResult.Value.ToString(), out value);
                // 251 sets the "None" label, but a later matching entry still overwrites it. This
                // check also runs once for every entry.
                if(value==251)
                {
                    Value=_ResourceProvider.GetString("None");
                }
                // Takes the localized label of the first entry whose value matches as text, then
                // stops.
                if (enumeration.Value.ToString() == itemValueResult.Value.ToString())
                {                   
                    Value = _ResourceProvider.GetString(enumeration.Name);
                    return;                    
                }
            }
        }
    }
}

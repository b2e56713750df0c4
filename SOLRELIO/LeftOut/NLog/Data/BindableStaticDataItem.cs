using System;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Represents the Bindable Static data item.
    /// </summary>
    /// <remarks></remarks>
    public class BindableStaticDataItem : DataItem
    {
        #region Construction

        /// <summary>
        /// Constructor used by the <see cref="DataItemFactory" /> when creating a concrete instance of a <see cref="DataItem" />.
        /// </summary>
        /// <remarks>
        /// This data item is used for situations where a number or string needs to be displayed that is not pulled from the device.
        /// </remarks>
        /// <param name="dataItemDefinition">The definition of the dataItem that needs to be created.</param>
        /// <param name="device">The device we are communicating to.  This is needed to retrieve data from the device.</param>
        /// <param name="stringProvider">The provider for localizing the strings</param>
        /// <param name="logger">The logger instance this data item is to use</param>
        public BindableStaticDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // Only "String" definitions treat the definition value as a resource key and show the
            // localized string. Other data types show the definition value unchanged, for example
            // a number. Nothing here ever reads from the device.
            if (dataItemDefinition.DataType == "String")
            {
                Value = _ResourceProvider.GetString(dataItemDefinition.Value);
            }
            else
            {
                Value = dataItemDefinition.Value;
            }
        }
        #endregion
    }
}

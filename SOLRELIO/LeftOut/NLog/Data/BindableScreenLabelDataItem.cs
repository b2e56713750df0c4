using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Localization;
using NLog;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Represents the Bindable Screen Label data item.
    /// </summary>
    /// <remarks></remarks>
    public class BindableScreenLabelDataItem : DataItem
    {
        #region Construction

        /// <summary>
        /// Constructor used by the <see cref="DataItemFactory" /> when creating a concrete instance of a <see cref="DataItem" />.
        /// </summary>
        /// <remarks>
        /// This data item is same as StaticVariable, except it is used for lookups in the strings language file to get the label.
        /// </remarks>
        /// <param name="dataItemDefinition">The definition of the dataItem that needs to be created.</param>
        /// <param name="device">The device we are communicating to.  This is needed to retrieve data from the device.</param>
        /// <param name="stringProvider">The provider for localizing the strings</param>
        /// <param name="logger">The logger instance this data item is to use</param>
        public BindableScreenLabelDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // there could be cases where the FDA does not have the string in its language file so set
            // it up here since we have local access to the RM.
            this.Value = stringProvider.GetString(dataItemDefinition.Label);
        }
        #endregion

        #region localization
        /// <summary>
        /// handler called when the application language is changed.  Resets the Value, which in turn resets the Text.
        /// </summary>
        /// <param name="culture"></param>
        public override void OnCultureChanged(string culture)
        {
            // Value is this item's only state. Re-reading the label here makes the label follow a
            // language change, just as the constructor lookup sets it before any change happens.
            Value = _ResourceProvider.GetString(Definition.Label);
        }
        #endregion
    }
}

using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Localization;
using NLog;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Represents the Bindable Fixed Unit data item.
    /// </summary>
    /// <remarks></remarks>
    public class BindableFixedUnitDataItem : DataItem
    {
        #region Construction

        /// <summary>
        /// Constructor used by the <see cref="DataItemFactory" /> when creating a concrete instance of a <see cref="DataItem" />.
        /// </summary>
        /// <remarks>
        /// This data item is used for situations where a specific unit needs to be displayed but is not related to other units.
        /// Same as 'StaticVariable' except the unit is used to do the lookup of a message as well.
        /// </remarks>
        /// <param name="dataItemDefinition">The definition of the dataItem that needs to be created.</param>
        /// <param name="device">The device we are communicating to.  This is needed to retrieve data from the device.</param>
        /// <param name="stringProvider">The provider for localizing the strings</param>
        /// <param name="logger">The logger instance this data item is to use</param>
        public BindableFixedUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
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
            // This reloads the label in the new language.
            Value = _ResourceProvider.GetString(Definition.Label);
        }

        #endregion

        #region FormatedItemValue
        /// <summary>
        /// Override for getting the formatted value for the bindable FixedUnit
        /// </summary>
        /// <returns>string of the bindable FixedUnitVariable</returns>
        public override string GetFormatedText()
        {
            // The text always comes from the resource provider by label, not from Value. A Value
            // set elsewhere therefore never changes what this returns, and the text follows the
            // current language on every call.
            return _ResourceProvider.GetString(Definition.Label);
        }
        #endregion
    }
}

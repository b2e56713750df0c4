using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;
using NLog;

namespace SOLRELIO.Data
{
    /// <summary>
    /// This data item is a similar to 'SpecialUnit' variable or a PV Unit. It's value varies based on the value from another tag. 
    /// In a way, the value for this data item is not dependent on anything on UI. But it is linked to another tag in the device.
    /// </summary>
    /// <remarks></remarks>
    class BindableSpecialUnitDataItem : EnumDataItem
    {
        #region Construction

        /// <summary>
        /// Constructor used by the <see cref="DataItemFactory" /> when creating a concrete instance of a <see cref="EnumDataItem" />.
        /// </summary>
        /// <remarks>
        /// This data item is a similar to 'SpecialUnit' variable or a PV Unit. It's value varies based on the value from another tag. 
        /// In a way, the value for this data item is not dependent on anything on UI. But it is linked to another tag in the device.
        /// </remarks>
        /// <param name="dataItemDefinition">The definition of the dataItem that needs to be created.</param>
        /// <param name="device">The device we are communicating to.  This is needed to retrieve data from the device.</param>
        /// <param name="stringProvider">The provider for localizing the strings</param>
        /// <param name="logger">The logger instance this data item is to use</param>
        public BindableSpecialUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            this._Logger = logger;
        }
        #endregion

        #region FormatedItemValue
        /// <summary>
        /// Override for getting the formatted value for the bindable SpecialUnit
        /// </summary>
        /// <returns>string of the bindable SpecialUnitVariable</returns>
        public override string GetFormatedText()
        {
            // For Value "253" or "255", the text comes from the tag named by the definition's
            // SpecialUnit. Any other value, or a read that returns nothing, falls back to the base
            // enum text. A null Value gives an empty string.
            string RetText = string.Empty;

            if (Value == null)
            {
                return String.Empty;
            }

            if (Value.ToString() == "253" || Value.ToString() == "255")
            {

                // The definition is looked up by this item's Name. A missing definition gives an
                // empty string, not the base text.
                VariableDefinition VarDef = _Device.GetVariableDefinition(Name);
                if (VarDef == null)
                {
                    return String.Empty;
                }
                IVariable variable = _Device.GetOrCreateVariable(VarDef.SpecialUnit);

                // The cached variable value is returned without removing null characters or
                // whitespace.
                if (variable.Value != null)
                {
                    RetText = variable.Value.ToString();
                    return variable.Value.ToString();
                }
                else
                {

                    //read the value from the device and update the variable
                    ItemCollection readItems = new ItemCollection();
                    readItems.Add(new Item(VarDef.SpecialUnit));

                    DiagnosticInfoCollection results = null;

                    // pick the variable value from special unit
                    ItemValueResultCollection itemValueResults = _Device.ReadSync(new OperationContext() { Priority = 1 },
                                                                                readItems,
                                                                                out results);

                    if (itemValueResults != null && itemValueResults[VarDef.SpecialUnit].Value != null)
                    {
                        RetText = itemValueResults[VarDef.SpecialUnit].Value.ToString();
                        _Logger.Debug(" Read Special unit from device. Special Unit for " + VarDef.SpecialUnit + " is : " + RetText);
                        return RetText;
                         
                    }
                }
            }
            return base.GetFormatedText();
        }
        #endregion

    }
}

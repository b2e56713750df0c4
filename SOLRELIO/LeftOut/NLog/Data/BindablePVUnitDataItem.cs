/*
 * BindablePVUnitDataItem shows a unit text that depends on another device tag. UpdateRelatedItem
 * receives that tag's value and finds the enumeration item with the same value. It then resolves
 * the variable definition the item points to and that variable's Unit definition. Based on the
 * unit definition's TypeOf, it takes the text from a cached bindable item, from a newly built
 * viscosity unit item, or from an asynchronous device read. SetValue maps incoming values onto
 * enumeration items and falls back to the raw value. Bindable items are cached by name in
 * _BindableItemCollection, which Dispose releases before calling the base class.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using System.Linq;
using SOLRELIO.Util;
using NLog;

namespace SOLRELIO.Data
{
    /// <summary>
    /// This data item is a similar to 'SpecialUnit' variable or a PV Unit. It's value varies based on the value from another tag. 
    /// In a way, the value for this data item is not dependent on anything on UI. But it is linked to another tag in the device.
    /// </summary>
    /// <remarks></remarks>
    public class BindablePVUnitDataItem : EnumDataItem
    {
        #region Members
        /// <summary>
        /// Cache of bindable unit items, looked up by item name. It is created in the constructor,
        /// recreated on demand by GetOrCreateBindableDataItem, and disposed and set to null by
        /// Dispose.
        /// </summary>
        private DataItemCollection _BindableItemCollection;
        #endregion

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
        public BindablePVUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            this._Logger = logger;
            _BindableItemCollection = new DataItemCollection();
        }
        #endregion
        
        #region Misc

        /// <summary>
        /// Returns the cached item for the name, or asks the device to create one and caches it.
        /// Later calls with the same name then reuse that instance instead of creating another.
        /// </summary>
        private DataItem GetOrCreateBindableDataItem(String dataItemName)
        {
            DataItem dataItem = null;
            // Dispose sets the cache to null, so it is rebuilt here if a lookup comes afterwards.
            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }

            if (_BindableItemCollection.Contains(dataItemName))
            {
                dataItem = _BindableItemCollection[dataItemName] as DataItem;
            }
            else
            {
                //use enumeration.
                dataItem = _Device.CreateBindableDataItem(dataItemName);

                _BindableItemCollection.Add(dataItem);
            }

            return dataItem;
        }

        /// <summary>
        /// Matches the incoming value against the enumeration by comparing ToString forms, so an
        /// int 3 and a string "3" both select an item whose Value prints as "3". Null is rejected
        /// through Guard before any state changes.
        /// </summary>
        public override void   SetValue(Object value)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(value, "value");

            bool foundMatch = false;

            try
            {
                // An EnumItem passed directly becomes the current item as it is; it is not checked
                // against Enumeration.
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    // With no enumeration attached, a non-EnumItem value is dropped. The method
                    // returns before the Value and Text notifications are raised.
                    if (Enumeration == null)
                    {
                        return;
                    }

                    foreach (EnumItem item in Enumeration)
                    {
                        if (item.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = item;
                            _UserValue = CurrentEnumDataValue.Value;
                            foundMatch = true;
                            break;
                        }
                    }

                    // handle the case where we pass in TSL information and we are dealing with a boolean value
                    if (foundMatch == false && Definition != null && Definition.DataType == "Bool")
                    {
                        // don't know if the TSL will return specific "True" or "False" text and we might be 
                        // displaying it in the current language, so we have to translate the former.
                        // Also can't rely on the variable to do it because it can't determine the desired
                        // language.
                        try
                        {
                            // Fallback for Bool definitions when no item matched directly. Only
                            // "1" becomes "True"; anything else, such as "0" or "2", becomes
                            // "False". The enumeration is then searched for an item whose value
                            // prints as that word.
                            string stringValue = "False";

                            if (value.ToString() == "1")
                            {
                                stringValue = "True";
                            }

                          

                            foreach (EnumItem item in Enumeration)
                            {
                                if (item.Value.ToString() == stringValue.ToString())
                                {
                                    CurrentEnumDataValue = item;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    foundMatch = true;
                                    break;
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            // A failure here is only logged. foundMatch stays false, so the raw
                            // value is stored below.
                            _Logger.Error("SetValue Exception occured" + e);
                        }
                    }

                    // Nothing matched, so the raw value is kept as the user value and the current
                    // enum item is cleared.
                    if (foundMatch == false)
                    {
                        _UserValue = value;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the notifications below still run.
                _Logger.Error("Error in SetValue " + e);
            }

            // Value and Text are both raised, so bindings to the formatted text refresh as well as
            // bindings to the raw value.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }


        /// <summary>
        /// Scans Enumeration for the item whose value prints the same as the related tag's value.
        /// Most branches stop the scan with break. The viscosity branch, the SetValue("") paths and
        /// the case of an empty Unit keep scanning, so a later item with an equal value would be
        /// handled again.
        /// </summary>
        public override void UpdateRelatedItem( ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

                     //find the unit Property from the enumeration list.
                    if (Enumeration == null)
                    {
                        return;
                    }
                    foreach (EnumItem item in Enumeration)
                    {
                        // A null value on any item checked before the match, or a null result
                        // value, ends the whole update with only a log entry. The current Value is
                        // left unchanged.
                        if (item.Value == null || itemValueResult.Value == null)
                        {
                            _Logger.Error("Enumeration item value missing");
                            return;
                        }

                        if (item.Value.ToString() == itemValueResult.Value.ToString())
                        {
                            // The matched item's Name is taken as a variable name, and that
                            // variable's Unit field names the unit definition.
                            VariableDefinition unitVariable = _Device.GetVariableDefinition(item.Name);

                            if(unitVariable == null)
                            {
                                _Logger.Error("Not able to find the unit tag");
                                return;
                            }

                            // When the item's definition has a DynamicLabel, the variable it names
                            // replaces the one named by the item.
                            if (!(String.IsNullOrEmpty(item.EnumItemDefinition.DynamicLabel)))
                            {
                                unitVariable = _Device.GetVariableDefinition(item.EnumItemDefinition.DynamicLabel);
                            }
                            String variableName = item.Name;
                            // For this one definition the unit comes from a total tag picked by
                            // the item value: 0 or 26 give "MassTotal", 5, 16, 23 or 29 give
                            // "VolumeTotal", and 62 gives "GSVRefVolumeTotal". Any other value
                            // keeps item.Name. This lookup replaces any DynamicLabel result. A
                            // value that Convert.ToInt16 cannot convert throws, and this method
                            // does not catch it.
                            if(Definition.Name == "FlowSource_ConfigurePresetsByUnit")
                            {
                                if(Convert.ToInt16(item.Value) == 0 || Convert.ToInt16(item.Value) == 26)
                                {
                                    variableName = "MassTotal";
                                }
                                if(Convert.ToInt16(item.Value) == 5 || Convert.ToInt16(item.Value) == 16
                                    || Convert.ToInt16(item.Value) == 23 || Convert.ToInt16(item.Value) == 29)
                                {
                                    variableName = "VolumeTotal";
                                }
                                if(Convert.ToInt16(item.Value) == 62)
                                {
                                    variableName = "GSVRefVolumeTotal";
                                }
                                unitVariable = _Device.GetVariableDefinition(variableName);
                            }

                            // With no definition or a null Unit, the displayed unit is blanked
                            // through SetValue("").
                            if (unitVariable == null || unitVariable.Unit == null)
                            {
                                SetValue("");
                                break;
                            }
                            else if (!(String.IsNullOrEmpty(unitVariable.Unit)))
                            {

                                VariableDefinition currentvariable = this._Device.GetVariableDefinition(unitVariable.Unit);
                                if (currentvariable != null)
                                {
                                    // Fixed units: the bindable item's Text is used as a resource
                                    // key. When that text is empty, the raw definition name is
                                    // shown instead.
                                    if (currentvariable.TypeOf == "FixedUnitVariable")
                                    {
                                        DataItem dataItem = GetOrCreateBindableDataItem(currentvariable.Name);
                                        if (dataItem == null || String.IsNullOrEmpty(dataItem.Text))
                                        {   
                                            this.Value = currentvariable.Name;
                                            break;
                                        }
                                        
                                        this.Value = _ResourceProvider.GetString(dataItem.Text);
                                        break;
                                    }
                                    else if (currentvariable.TypeOf == "SpecialViscosityUnitDataItem")
                                    {
                                        // A new viscosity unit item is built on every pass. Its
                                        // GetFormatedText returns only what its own read callback
                                        // or change handler has cached so far, which starts out
                                        // empty. There is no break here, so the scan continues.
                                        BindableViscosityUnitDataItem bindableViscosityUnitItem = new BindableViscosityUnitDataItem(currentvariable, _Device, _ResourceProvider, _Logger);
                                        ItemValueResult viscunitItemValueResult = new ItemValueResult();
                                        string tempvalue = String.Empty;
                                        viscunitItemValueResult.Name = currentvariable.Name;
                                      
                                        tempvalue = (String)bindableViscosityUnitItem.GetFormatedText();
                                        // new Char() is '\0', so this strips leading and trailing
                                        // NUL characters; the next Trim removes whitespace. For
                                        // example, "cSt\0\0" becomes "cSt".
                                        tempvalue = tempvalue.Trim(new Char());
                                        viscunitItemValueResult.Unit = tempvalue.Trim();
                                        this.Value = viscunitItemValueResult.Unit;
                                    }
                                    else if (currentvariable.TypeOf == "TotalizerUnitVariable")
                                    {
                                        // Totalizer units are cached under unitVariable.Unit.
                                        // Unlike fixed units, their Text is used as it is, without
                                        // a resource lookup.
                                        DataItem dataItem = GetOrCreateBindableDataItem(unitVariable.Unit);
                                        if (dataItem == null)
                                        {
                                            break;
                                        }

                                        this.Value = dataItem.Text;
                                        break;
                                    }
                                    else
                                    {
                                        // Any other unit type: the tag's current value is read
                                        // asynchronously. This item's Value changes only when the
                                        // callback writes the result into the cached item and
                                        // passes that item's Text to SetValue.
                                        DataItem dataItem = GetOrCreateBindableDataItem(currentvariable.Name);
                                        if (dataItem != null)
                                        {
                                            ItemCollection startItems = new ItemCollection();
                                            startItems.Add(new Item(dataItem.Name));
                                           IAsyncResult result= _Device.ReadAsync(new OperationContext(), 
                                                              startItems, 
                                                              (responseResponse) =>
                                                              {
                                                                  // The callback can run after this item has moved on,
                                                                  // so it checks the device and the response before
                                                                  // touching the result.
                                                                  if (_Device != null && responseResponse != null)
                                                                  {
                                                                      ItemValueResultCollection resultCollection = responseResponse.ResultCollection;
                                                                      if (dataItem != null)
                                                                      {
                                                                          dataItem.Value = resultCollection[dataItem.Name].Value;
                                                                          SetValue(dataItem.Text);
                                                                      }
                                                             }

                                                              });
                                            break;
                                        }
                                        else
                                        {
                                            SetValue("");
                                        }
                                    }
                                }
                            }
                            else if (unitVariable != null && unitVariable.Name != null && !(String.IsNullOrEmpty(unitVariable.Name)) && unitVariable.Name == "None")
                            {
                                SetValue("");
                            }
                        }
                    }
        }

        /// <summary>
        /// Releases the bindable data items held by this data item.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && _BindableItemCollection != null)
            {
                // Disposing the cache releases every bindable item created through
                // GetOrCreateBindableDataItem.
                _BindableItemCollection.Dispose();
                _BindableItemCollection = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}

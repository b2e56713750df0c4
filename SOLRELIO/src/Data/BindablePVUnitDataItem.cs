/*
 * Shows a primary variable's unit as an enumeration item whose value is worked out from related
 * device results. SetValue matches an incoming value to an enumeration entry, with a fallback for
 * Bool definitions, and otherwise keeps the raw value. UpdateRelatedItem follows a matched entry
 * to its variable and that variable's unit variable. It then sets the value by the unit variable's
 * kind: a fixed label, a viscosity unit item, or an asynchronous device read. Bindable unit items
 * are cached by name in _BindableItemCollection, which Dispose releases.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Localization;

namespace SOLRELIO.Data
{    
  public class BindablePVUnitDataItem : EnumDataItem
  {
    /// <summary>
    /// Cache of bindable unit items keyed by name; it is recreated on demand after Dispose sets it
    /// to null.
    /// </summary>
    private DataItemCollection _BindableItemCollection;

      public BindablePVUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
      : base(dataItemDefinition,device, stringProvider, logger)
      {
        _Logger = logger;
        _BindableItemCollection = new DataItemCollection();
      }

    /// <summary>
    /// Returns the cached item for the name, or creates one through the device and caches it, so
    /// each unit variable is built once while the cache lives.
    /// </summary>
    private DataItem GetOrCreateBindableDataItem(string dataItemName)
    {
      DataItem itemValue = null;
      if (_BindableItemCollection == null)
        _BindableItemCollection = new DataItemCollection();

      if (_BindableItemCollection.Contains(dataItemName))
      {
        itemValue = _BindableItemCollection[dataItemName] as DataItem;
      }
      else
      {
        itemValue = _Device.CreateBindableDataItem(dataItemName);
         _BindableItemCollection.Add(itemValue);
      }
      return itemValue;
    }

    /// <summary>
    /// Matching runs in order. An EnumItem is taken as is; otherwise the value's string form is
    /// compared with each enumeration item's value. For a Bool definition, "1" becomes "True" and
    /// anything else "False" before a second pass. For example, an int 1 against items valued False
    /// and True misses the first pass and selects True in the second. With no match, the raw value
    /// is kept and the current enum item is cleared.
    /// </summary>
    public override void SetValue(object value)
    {                
      Guard.ArgumentNotNull(value, "value");

      bool isUpdate = false;
      try
      {
        if (value is EnumItem)
        {
          CurrentEnumDataValue = value as EnumItem;
          _UserValue = CurrentEnumDataValue.Value;
        }
        else
        {
          if (Enumeration == null) return;

          foreach (EnumItem item in Enumeration)
          {
            if (item.Value.ToString() == value.ToString())
            {
              CurrentEnumDataValue = item;
              _UserValue = CurrentEnumDataValue.Value;
              isUpdate = true;
              break;
            }
          }

          if (!isUpdate && Definition != null && Definition.DataType == "Bool")
          {
              try
              {
                  //patch to acces Bool data types
                  string m_Val = "False";
                  if (value.ToString() == "1")
                  {
                      m_Val = "True";
                  }
                  foreach (EnumItem item in Enumeration)
                  {
                      if (item.Value.ToString() == m_Val.ToString())
                      {
                          CurrentEnumDataValue = item;
                          _UserValue = CurrentEnumDataValue.Value;
                          isUpdate = true;
                          break;
                      }
                  }
              }
              catch (System.Exception exp)
              {
                  _Logger.Exception("SetValue Exception occured", exp);
              }
          }

          if (!isUpdate)
          {
            _UserValue = value;
            CurrentEnumDataValue = null;
     
          }
        }
      }
      catch (System.Exception exp)
      {
        _Logger.Exception("Error in SetValue ", exp);
      }
      // Value and Text notifications run even when matching threw and was logged, so bindings
      // refresh either way; only the early return on a null Enumeration skips them.
      OnPropertyChanged("Value");
      OnPropertyChanged("Text");
    }

      /// <summary>
      /// Finds the enumeration entry whose value string equals the result's value and follows it
      /// through two variable definitions to the unit variable. An entry with a null value, or a
      /// null result value, stops the whole search at that point, as does a missing variable
      /// definition.
      /// </summary>
      public override void UpdateRelatedItem(ItemValueResult itemValueResult)
      {
          Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
              if (Enumeration == null) return;
              foreach (EnumItem variableDefinition in Enumeration)
              {
                  if (variableDefinition.Value == null || itemValueResult.Value == null)
                  {
                      _Logger.Error("Enumeration item value missing");
                      return;
                  }
                  if (variableDefinition.Value.ToString() == itemValueResult.Value.ToString())
                  {
                      SOLRELIO.Common.VariableDefinition varDef = _Device.GetVariableDefinition(variableDefinition.Name);
                      if (varDef == null)
                      {
                          _Logger.Error("Not able to find the unit tag");
                          return;
                      }
                      if (!string.IsNullOrEmpty(varDef.Unit))
                      {
                          SOLRELIO.Common.VariableDefinition totalizerUnit = _Device.GetVariableDefinition(varDef.Unit);
                          if (totalizerUnit != null)
                          {
                              // A fixed unit takes its localized text from the bindable item, with
                              // the unit variable's name used when that text is empty.
                              if (totalizerUnit.TypeOf == "FixedUnitVariable")
                              {
                                  DataItem bindableItem = GetOrCreateBindableDataItem(totalizerUnit.Name);
                                  if (bindableItem != null && !string.IsNullOrEmpty(bindableItem.Text))
                                  {

                                      Value = _ResourceProvider.GetString(bindableItem.Text);
                                  }
                                  else
                                  {
                                      Value = totalizerUnit.Name;
                                  }
                                  return;
                              }
                              else if (totalizerUnit.TypeOf == "SpecialViscosityUnitDataItem")
                              {
                                  // One viscosity item is built per unit name and reused on later
                                  // calls. Its label is empty until all its source codes are known.
                                  if (_BindableItemCollection == null)
                                    _BindableItemCollection = new DataItemCollection();
                                  BindableViscosityUnitDataItem bindableItem = _BindableItemCollection.Contains(totalizerUnit.Name) ? _BindableItemCollection[totalizerUnit.Name] as BindableViscosityUnitDataItem : null;
                                  if (bindableItem == null)
                                  {
                                      bindableItem = new BindableViscosityUnitDataItem(totalizerUnit, _Device, _ResourceProvider, _Logger);
                                      _BindableItemCollection.Add(bindableItem);
                                  }
                                  ItemValueResult unitResult = new ItemValueResult();
                                  string Text = string.Empty;
                                  unitResult.Name = totalizerUnit.Name;
                                  Text = bindableItem.GetFormatedText();
                                  // Only the trimmed formatted text of the viscosity item is used.
                                  // Null characters are trimmed before whitespace because Trim()
                                  // does not remove them: " abc\0\0" becomes " abc", then "abc".
                                  Text = Text.Trim(new char[]{'\0'}); 
                                  unitResult.Unit = Text.Trim();
                                  Value = unitResult.Unit;
                              }
                              else
                              {
                                  // Other unit kinds are read from the device asynchronously. The
                                  // callback stores the read value on the unit item and passes
                                  // that item's Text to SetValue, so this item changes only when
                                  // the read completes, after the method has returned.
                                  DataItem unitValue = GetOrCreateBindableDataItem(totalizerUnit.Name);
                                  if (unitValue != null)
                                  {                                   
                                       ItemCollection items = new ItemCollection();
                                      items.Add(new Item(unitValue.Name));

                                      IAsyncResult asyncResult = _Device.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
                                      {
                                          if (_Device != null && readResponse != null)
                                          {
                                              ItemValueResultCollection resultCollection = readResponse.ResultCollection;
                                              if (unitValue != null && resultCollection != null && resultCollection.Contains(unitValue.Name) && resultCollection[unitValue.Name].Value != null)
                                              {
                                                      unitValue.Value = resultCollection[unitValue.Name].Value;                                        
                                                  SetValue(unitValue.Text);
                                              }
                                          }
                                      });
                                      return;
                                  }
                                  else
                                  {
                                      // With no unit item the value is cleared: unless an
                                      // enumeration entry has an empty value, SetValue stores the
                                      // empty string and drops the current enum item.
                                      SetValue("");
                                  }
                              }
                          }
                      }
                  }
              }            
      }

    /// <summary>
    /// Disposes the cached unit items only when called with disposing true, then lets the base
    /// class clean up in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_BindableItemCollection != null)
        {
          _BindableItemCollection.Dispose();
          _BindableItemCollection = null;
        }
      }
      base.Dispose(disposing);
    }
  }
}

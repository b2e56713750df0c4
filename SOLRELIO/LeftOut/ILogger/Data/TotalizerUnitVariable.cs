/*
 * Keeps a totalizer's unit text in step with device results. The constructor registers the
 * definition's HART unit code with a named subscription. Each incoming code is resolved through
 * the HART unit enumeration, or through a special unit string for the special code. A second path
 * maps a totalizer source value to a unit variable, caches a bindable item for it, points the unit
 * subscription at that item when it is first created and copies its text. The latest text is kept
 * in FormattedText, which GetFormatedText returns.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Configuration;

namespace SOLRELIO.Data
{

  public class TotalizerUnitVariable : DataItem
  {

    private VariableDefinition _DataItemDef;
    private Localization.IResourceProvider _StringProvider;
    private int _TotalizerSourcevalue;
    private int _TotalizerUnitvalue;
    /// <summary>
    /// OldUnitdataItemName keeps the unit variable name replaced by the last change, so
    /// GetOrCreateBindableDataItem can remove it from the unit subscription; NewUnitdataItemName is
    /// the current one and is matched against incoming results.
    /// </summary>
    public String OldUnitdataItemName = string.Empty;
    public string NewUnitdataItemName = string.Empty;
    DataItem _UnitdataItem;
    string FormattedText = string.Empty;
    Dictionary<string, DataItem> _DataItemDictionary = new Dictionary<string, DataItem>();
    public TotalizerUnitVariable(VariableDefinition dataItemDefinition, IDevice device,
       Localization.IResourceProvider stringProvider, ILogger logger)
      : base(dataItemDefinition, device, stringProvider, logger)
    {
      _Logger = logger;
      _DataItemDef = dataItemDefinition;
      _StringProvider = stringProvider;
      // The handler is attached before Subscribe is called. The ContainsItem check keeps the code
      // from being added twice when the subscription got by this name already holds it. Without a
      // HARTUnit element nothing is subscribed.
      IDeviceDataSubscription dataSubscription= device.GetOrCreateSubscription("TotalizerunitCodeSubscription"); ;
      if (dataSubscription != null)
      {
          dataSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(UnitDataSubscription_DeviceSubscriptionEvent);
          ElementDefinition unitCode = _DataItemDef.GetElement("HARTUnit") as ElementDefinition;
          if (unitCode != null)
          {
              if (!dataSubscription.ContainsItem(unitCode.Value))
              {
                  dataSubscription.AddItem(new Item(unitCode.Value));          
              }
              dataSubscription.Subscribe();

          }
      }
    }

    public override string GetFormatedText()
    {
      return FormattedText;
    }

    /// <summary>
    /// Maps the source value to a unit in three lookups: the source enumeration item whose value
    /// equals _TotalizerSourcevalue, then the variable named by that item, then the variable named
    /// by its Unit. For example, a source value of 2 picks the item valued 2; if that item's
    /// variable has no Unit, the text stays as it was, as it does when any lookup fails.
    /// </summary>
    private void UpdateUnit()
    {
      EnumerationDefinition enumMapping = _Device.FDADeviceConfiguration.GetEnumeration("Totalizer4SourceConfigurationEnumeration");
      if (enumMapping == null)
      {
        return;
      }
      EnumItemDefinition enumItemDef = enumMapping.GetItemMatchingValue(_TotalizerSourcevalue);

      if (enumItemDef == null)
      {
        return;
      }

      VariableDefinition totalizerDef = _Device.GetVariableDefinition(enumItemDef.Name);
      if (totalizerDef != null && !string.IsNullOrEmpty(totalizerDef.Unit))
      {
        VariableDefinition totalizerUnitDef = _Device.GetVariableDefinition(totalizerDef.Unit);
        if (totalizerUnitDef != null)
        {
          // Use Fixed Unit As Text
          if (totalizerUnitDef.Name != NewUnitdataItemName)
          {
            OldUnitdataItemName = NewUnitdataItemName;
            NewUnitdataItemName = totalizerUnitDef.Name;
          }
          _UnitdataItem = GetOrCreateBindableDataItem(totalizerUnitDef.Name);
          if (_UnitdataItem != null)
          {
            ForceSetDeviceValue(_UnitdataItem.Text);
            Text = FormattedText = _UnitdataItem.Text;
          }
        }
      }
    }

    /// <summary>
    /// The special code takes the device's special unit string and sets only FormattedText. Any
    /// other code is compared numerically with each HART unit enumeration item, and the first match
    /// supplies the localized label. A code with no matching item leaves the text unchanged.
    /// </summary>
    private void UpdateHARTUnit()
    {
      if (_TotalizerUnitvalue == (int)HARTTotalizerUnitCode.spec)
      {
        FormattedText = GetSpecialUnit();
        return;
      }
      if (_Device == null)
        return;
      EnumerationDefinition enumMapping = _Device.FDADeviceConfiguration.GetEnumeration("TotalizerUnitCodeHartEnumeration");
      if (enumMapping == null)
      {
        return;
      }  
      foreach(EnumItemDefinition child in enumMapping.Children)
      {
        if (Convert.ToInt16(child.Value) == _TotalizerUnitvalue)
        {
           FormattedText=_Device.ResourceProvider.GetString(child.Label);
           ForceSetDeviceValue(FormattedText);
            Text = FormattedText;
           return;
        }
      }
    }
 
   
       /// <summary>
       /// Reads the code stored under the definition's SpecialUnit and picks one of three string
       /// tags by its group; the string read under that tag is the unit. Unlisted codes leave the
       /// tag empty and return an empty string with no second read.
       /// </summary>
       private string GetSpecialUnit()
    {
      string unitTag = string.Empty;
      string unit = string.Empty;
      if (_Device == null || _DataItemDef == null) return string.Empty;
      short massUnit = _Device.ReadValue<short>(_DataItemDef.SpecialUnit);
      switch (massUnit)
      {
        case (short)CompositeUnits.kiloPound:
        case (short)CompositeUnits.megaBtuPerPound:
        case (short)CompositeUnits.poundPerDay:
          unitTag = "SpecialMassTotalOrInventUnit_Str8";
          break;
        case (short)CompositeUnits.barrelPerHourAtBaseTemperature:
        case (short)CompositeUnits.litrePerHour:
        case (short)CompositeUnits.standardLitrePerHour:
        case (short)CompositeUnits.heatOfCombustionAtBaseTemperature:
          unitTag = "SpecialVolumeTotalOrInventUnit_Str8";
          break;
        case (short)CompositeUnits.gallonPerHour:
          unitTag = "SpecialGSVTotalOrInventUnit_Str8";
          break;

      }
      if (!string.IsNullOrEmpty(unitTag))
      {
        unit = _Device.ReadValue<string>(unitTag);
      }
      return unit;
    }

    /// <summary>
    /// Creating an item also repoints the TotalizerUnitAssignment subscription: the previous unit
    /// name is removed, the new name is added once, and the handler is detached before it is
    /// attached so it stays registered only once. A null from CreateBindableDataItem is returned
    /// without caching or subscribing.
    /// </summary>
    private DataItem GetOrCreateBindableDataItem(string dataItemName)
    {
      if (_DataItemDictionary == null || _Device == null) return null;
      if (_DataItemDictionary.ContainsKey(dataItemName))
        return _DataItemDictionary[dataItemName];
      DataItem itemValue = _Device.CreateBindableDataItem(dataItemName);
      if (itemValue != null)
      {
        _DataItemDictionary[dataItemName] = itemValue;
        IDeviceDataSubscription dataSubscription = _Device.GetOrCreateSubscription("TotalizerUnitAssignment");
        if (dataSubscription != null)
        {
          if (!string.IsNullOrEmpty(OldUnitdataItemName) && dataSubscription.ContainsItem(OldUnitdataItemName))
          {
            dataSubscription.RemoveItem(OldUnitdataItemName);
          }
          if (!dataSubscription.ContainsItem(dataItemName))
          {
            dataSubscription.AddItem(new Item(dataItemName));
          }
          dataSubscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(DeviceDataSubscription_DeviceSubscriptionEvent);
          dataSubscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(DeviceDataSubscription_DeviceSubscriptionEvent);
          dataSubscription.Subscribe();
        }
      }
      return itemValue;
    }
  
    private void UnitDataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
        if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null)
        {
            ElementDefinition unitCode = _DataItemDef.GetElement("HARTUnit") as ElementDefinition;
            if (unitCode != null && eventArgs.Response.ResultCollection.Contains(unitCode.Value))
            {
                ItemValueResult unitValue = eventArgs.Response.ResultCollection[unitCode.Value];
                _TotalizerUnitvalue = Convert.ToInt16(unitValue.Value);
                UpdateHARTUnit();
            }
        }
    }

    private void DataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
        if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null && eventArgs.Response.ResultCollection.Contains(_DataItemDef.SpecialUnit))
        {
            ItemValueResult sourceValue = eventArgs.Response.ResultCollection[_DataItemDef.SpecialUnit];
            _TotalizerSourcevalue = Convert.ToInt16(sourceValue.Value);
            UpdateUnit();
        }       
    }

    /// <summary>
    /// Only results for the current unit name are used, so results for a replaced name are ignored;
    /// the value reaches the cached unit item as a user value.
    /// </summary>
    private void DeviceDataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
    {
      if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null && eventArgs.Response.ResultCollection.Contains(NewUnitdataItemName))
      {
        ItemValueResult unitValue = eventArgs.Response.ResultCollection[NewUnitdataItemName];
        int val = Convert.ToInt16(unitValue.Value);
        if (_UnitdataItem != null)
        {
          _UnitdataItem.SetUserValue(val);
        }
      }     
    }
  }
}

/*
 * Gives the text of a special unit enumeration. When the value, compared as a string, equals the
 * CustomSpecial or NoChanUnit code, the text is the special unit string named by the variable's
 * SpecialUnit. That string is the device variable's value if it has one, otherwise the result of a
 * synchronous read. If neither gives a value, or the code is another one, the base enumeration
 * text is used.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
  class BindableSpecialUnitDataItem : EnumDataItem
  {     
    public BindableSpecialUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
      : base(dataItemDefinition,device, stringProvider, logger)
    {
      _Logger = logger;
    }

    public override string GetFormatedText()
    {      
      string unit = string.Empty;
      if (Value == null) return string.Empty;
      if (Value.ToString() == ((int)HARTChanSpecialUnitCode.CustomSpecial + "") || Value.ToString() == ((int)HARTChanSpecialUnitCode.NoChanUnit + ""))
      {
        VariableDefinition varDef = _Device.GetVariableDefinition(Name);
        if (varDef == null) return string.Empty;

        IVariable variable = _Device.GetOrCreateVariable(varDef.SpecialUnit);
        if (variable != null && variable.Value != null)
        {
          unit = variable.Value.ToString();
          return variable.Value.ToString();
        }
        else
        {
          ItemCollection items = new ItemCollection();
          items.Add(new Item(varDef.SpecialUnit));
          DiagnosticInfoCollection diagnosticInfoCollection;
          // The read is synchronous, so this call waits for the device; it is requested at
          // real-time priority.
          ItemValueResultCollection resultCollection = _Device.ReadSync(new OperationContext() { Priority = OperationPriority.RealTimeRead }, items, out diagnosticInfoCollection);
          if (resultCollection != null && resultCollection[varDef.SpecialUnit].Value != null)
          {
            unit = resultCollection[varDef.SpecialUnit].Value.ToString();
            _Logger.Debug(" Read Special unit from device. Special Unit for " + varDef.SpecialUnit + " is : " + unit);
            return unit;
          }
        }
      }
      return base.GetFormatedText();
    }
  }
}

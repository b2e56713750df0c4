/*
 * Holds a constant from the definition, set once at construction. String definitions treat the
 * definition value as a resource key and store the localized text; other types store the value
 * unchanged.
 */
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Localization;

namespace SOLRELIO.Data
{
  public class BindableStaticDataItem : DataItem
  {
      public BindableStaticDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
      : base(dataItemDefinition,device, stringProvider, logger)
      {        
        if (dataItemDefinition.DataType == "String")
        {
          Value = _ResourceProvider.GetString(dataItemDefinition.Value);

        }
        else
        {
          Value = dataItemDefinition.Value; 
        }
      }
  }
}

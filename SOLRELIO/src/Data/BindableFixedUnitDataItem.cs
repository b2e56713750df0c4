/*
 * Exposes a definition's label, localized through the resource provider, as a fixed value. The
 * label is looked up again when the culture changes, and GetFormatedText fetches it anew on each
 * call instead of returning the stored Value.
 */
using System.Text;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Localization;

namespace SOLRELIO.Data
{
   public class BindableFixedUnitDataItem : DataItem
    {
       public BindableFixedUnitDataItem(SOLRELIO.Common.VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, SOLRELIO.Util.ILogger logger)
           : base(dataItemDefinition, device, stringProvider, logger)
       {
         
           Value = stringProvider.GetString(dataItemDefinition.Label);
       }

       public override void OnCultureChanged(string culture)
       {
           Value = _ResourceProvider.GetString(Definition.Label);
       }

       public override string GetFormatedText()
       {
           return _ResourceProvider.GetString(Definition.Label);
       }
    }
}

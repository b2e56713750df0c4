/*
 * Holds a definition's label as a localized value, set at construction and fetched again from the
 * resource provider whenever the culture changes, so screen text follows the current language.
 */
using System.Text;
using SOLRELIO.Network;
using SOLRELIO.Localization;
using SOLRELIO.Client;

namespace SOLRELIO.Data
{
   public class BindableScreenLabelDataItem : DataItem
    {
       public BindableScreenLabelDataItem(SOLRELIO.Common.VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, SOLRELIO.Util.ILogger logger)
           : base(dataItemDefinition, device, stringProvider, logger)
       {         
           Value = stringProvider.GetString(dataItemDefinition.Label);
       }

        public override void OnCultureChanged(string culture)
       {
           Value = _ResourceProvider.GetString(Definition.Label);
       }
    }
}

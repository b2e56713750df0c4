/*
 * Holds VariableGroup objects keyed by their Name, so groups are looked up by name.
 */
using System.Collections.ObjectModel;

namespace SOLRELIO.Data
{
  public class VariableGroupCollection : KeyedCollection<string, VariableGroup>
  {
    protected override string GetKeyForItem(VariableGroup item)
    {
      return item.Name;
    }
  }
}

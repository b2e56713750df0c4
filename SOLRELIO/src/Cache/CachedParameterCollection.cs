using System.Collections.ObjectModel;

namespace SOLRELIO.Cache
{
    /// <summary>
    /// Cached parameters keyed by parameter name.
    /// </summary>
    public class CachedParameterCollection : KeyedCollection<string, ICachedParameter>
    {
        protected override string GetKeyForItem(ICachedParameter item)
        {
            return item.Name;
        }
    }
}

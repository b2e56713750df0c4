namespace SOLRELIO.Controls
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Keyed by AlertAction.Name; adding two actions with the same name throws, and a null name
    /// cannot be used as a key.
    /// </summary>
    public class AlertActionCollection : KeyedCollection<string, AlertAction>
    {
        /// <summary>
        /// Determines the key (mapped name) for the argument
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(AlertAction item)
        {
            return item.Name;
        }

    }
}

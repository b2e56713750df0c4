namespace SOLRELIO.Controls
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Keyed by Alert.Name; a Name that changes after adding leaves the stored key stale.
    /// </summary>
    public class AlertCollection : KeyedCollection<string, Alert>
    {

        /// <summary>
        /// Determines the key (mapped name) for the argument
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(Alert item)
        {
            return item.Name;
        }

    }
}

using System.Collections.ObjectModel;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Read-only view of the children of a configuration element. It follows the element's own
    /// list, so children added later show up in it.
    /// </summary>
    public class ReadOnlyObservableConfigurationElementCollection : ReadOnlyObservableCollection<IConfigurationElement>
    {
        #region Constructor

        /// <summary>
        /// Wraps the child list of a configuration element.
        /// </summary>
        /// <param name="children">The list to show</param>
        public ReadOnlyObservableConfigurationElementCollection(ObservableCollection<IConfigurationElement> children)
            : base(children)
        {
        }
        #endregion
    }
}

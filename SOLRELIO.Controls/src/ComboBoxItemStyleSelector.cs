using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// This class modifies selection style for the combox script
    /// </summary>
    public class ComboBoxItemStyleSelector : StyleSelector 
    {
        /// <summary>
        /// Gets or sets the default style.
        /// </summary>
        /// <value>
        /// The default style.
        /// </value>
        public Style DefaultStyle 
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the hot item style.
        /// </summary>
        /// <value>
        /// The hot item style.
        /// </value>
        private Style HotItemStyle 
        {
            get;
            set; 
        }
        /// <summary>
        /// Gets or sets the current device item style.
        /// </summary>
        /// <value>
        /// The current device item style.
        /// </value>
        private Style CurrentDeviceItemStyle
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>
        /// The data item.
        /// </value>
        public SOLRELIO.Data.EnumDataItem DataItem 
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the combo.
        /// </summary>
        /// <value>
        /// The combo.
        /// </value>
        public ComboBox Combo 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Selects the style.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // One style is chosen for every item from the data item's hot flag, not from the item
            // itself. DataItem and Combo must be set first, and FindResource throws if the key is
            // not found from the combo upward.
            if (DataItem.IsHot == false)
            {
                DefaultStyle = Combo.FindResource("DefaultItemStyle") as Style;
                return DefaultStyle;    
            }
            else
            {
                CurrentDeviceItemStyle = Combo.FindResource("ComboBoxItemStyle") as Style;
                return CurrentDeviceItemStyle;
            }
        }
    }
}

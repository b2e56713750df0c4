using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Data;
using System.Resources;

namespace SOLRELIO.Controls
{
    /// <summary>
    ///  Provides a container control for any control that needs to recieve an IDevice
    /// </summary>
    public class WidgetDependentItem : DataControl
    {
        public WidgetDependentItem()
        {
        }

        /// <summary>
        /// The unload handler is attached in Initialize, so a control that is never initialized is
        /// not closed on unload.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Register onUnloaded delegate to close the control when unloaded
            Unloaded += WidgetDependentItem_Unloaded;
        }
        /// <summary>
        /// Handles the Unloaded event of the WidgetDependentItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void WidgetDependentItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // Close the control on unload
            Close();
        }
        /// <summary>
        /// Closes this control.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }
        
    }
}

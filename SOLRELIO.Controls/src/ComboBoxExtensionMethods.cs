using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// This class contains extension method for the combobox
    /// </summary>
    public static class ComboBoxExtensionMethods
    {
        /// <summary>
        /// Calculate and sets the width of the passed combobox.
        /// </summary>
        /// <param name="comboBox">The combo box.</param>
        public static void SetWidthFromItems(this ComboBox comboBox)
        {
            try
            {
                // 19 is the allowance for the drop-down button and is added to the widest measured
                // item.
                double comboBoxWidth = 19; //Must allow for drop-down button, which is about this wide
                //create automation peer, which is required to open and close the combo-box.
                ComboBoxAutomationPeer peer = new ComboBoxAutomationPeer(comboBox);
                // Expanding through the automation peer opens the drop-down, which is what causes
                // the item containers to be generated.
                IExpandCollapseProvider provider = (IExpandCollapseProvider)peer.GetPattern(PatternInterface.ExpandCollapse);

                //when the dropdown is opened, we can take measurements
                EventHandler eventHandler = null;

                // The handler is hooked to both StatusChanged and DropDownOpened because either
                // can happen last. It measures only once the drop-down is open and the containers
                // exist, then unhooks itself so it runs once.
                eventHandler = delegate
                {
                    if (comboBox.IsDropDownOpen && comboBox.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        double maxWidth = 0;
                        ComboBoxItem cbi;

                        //measure each item to see if it's the widest
                        foreach (object item in comboBox.Items)
                        {
                            cbi = comboBox.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                            // Measuring at infinite size gives each item its natural width.
                            cbi.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                            Size s = cbi.DesiredSize;
                            if ((s.Width) > maxWidth)
                            {
                                maxWidth = cbi.DesiredSize.Width;
                            }
                        }

                        //set the width of the combo to the width of its longest item
                        comboBox.Width = comboBoxWidth + maxWidth;

                        // MinWidth keeps the result at least 200: a widest item of 150 gives Width
                        // 169, which is shown at 200.
                        comboBox.MinWidth = 200;

                        //unhook event handlers that are no longer required
                        comboBox.ItemContainerGenerator.StatusChanged -= eventHandler;
                        comboBox.DropDownOpened -= eventHandler;

                        //hide the dropdown
                        provider.Collapse();
                    }

                };

                //attach event handlers to hook into the change in the ItemContainerStatus and to the drop-down being opened.
                comboBox.ItemContainerGenerator.StatusChanged += eventHandler;
                // Errors raised later inside the handler fall outside this try block.
                comboBox.DropDownOpened += eventHandler;

                //show the dropdown, thus generating the items
                provider.Expand();
            }
            catch (Exception ex)
            {
                Log.Error("Exception Captured", ex);
            }
        }
    }
}

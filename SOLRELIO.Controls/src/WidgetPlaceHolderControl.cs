/*
 * Hosts any number of widgets in an ItemsControl, each created by name. Launch looks the name up
 * in the Device's configuration, asks the Device's control factory to build the widget against
 * Container, and appends it; a name with no definition is ignored. Device and Container must
 * therefore be set before Launch. RemoveAll only clears the list, while Dispose first disposes
 * each hosted IWidget and then clears.
 */
using SOLRELIO.Common;
using SOLRELIO.UI;
using System.Windows.Controls;

namespace SOLRELIO.Controls
{
    public class WidgetPlaceHolderControl : ItemsControl, IWidgetLauncher
    {
        public SOLRELIO.Network.IDevice Device { get; set; }
        public SOLRELIO.UI.IDPIContainer Container { get; set; }

        public WidgetPlaceHolderControl()
        {
        }

        #region IWidgetLauncher Members

        public void Launch(string widgetName)
        {
            WidgetDefinition definition = Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            if (definition == null)
            {
                return;
            }
            IWidget widget = Device.ControlFactory.CreateWidget(this.Container, this.Device, null, definition);
            Items.Add(widget);            
        }

        public void Remove(string widgetName)
        {
            //Do Nothing
        }

        public void RemoveAll()
        {
            Items.Clear();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Items != null)
                {
                    // Entries that are not IWidget are not disposed; they are only removed by the
                    // Clear below.
                    var groups = Items.SourceCollection.GetEnumerator();
                    while (groups.MoveNext())
                    {
                        IWidget group = groups.Current as IWidget;
                        if (group != null)
                        {
                            group.Dispose();
                            group = null;
                        }
                    }
                    Items.Clear();
                }
            }
        }

        #endregion
    }
}

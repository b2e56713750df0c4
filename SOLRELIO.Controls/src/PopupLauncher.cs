/*
 * Opens itself as a top-level window for a named widget and keeps one window per name. Launch
 * looks up the widget definition through the device, titles the window from its localized label
 * and records itself under the name. It then shows itself modally or modelessly as the definition
 * says, and launching a recorded name only activates the existing window. WindowClosed reverses
 * this by dropping the name, the language subscription and its own Closed handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System.Windows.Threading;

namespace SOLRELIO.Controls
{
    public class PopupLauncher : DeviceWidgetWindow, IWidgetLauncher, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Maps widget names to open windows; the map is per instance, and every entry this class
        /// writes points at this instance.
        /// </summary>
        private Dictionary<string, DeviceWidgetWindow> _PopupDictionary = new Dictionary<string, DeviceWidgetWindow>();
        #endregion
        #region Constructor

        public PopupLauncher(IDevice device,
                             IDPIContainer unityContainer)
            : base(unityContainer)
        {
            Device = device;
            Container = unityContainer;
        }

        #endregion

        #region Launch

        public void Launch(string widgetName)
        {
            if (String.IsNullOrEmpty(widgetName))
            {
                return;
            }
            // A null window under a known name is neither shown nor replaced.
            if (_PopupDictionary.ContainsKey(widgetName))
            {
                DeviceWidgetWindow window = _PopupDictionary[widgetName];
                if (window != null)
                {
                    window.Activate();
                }
                return;
            }

            if (Device == null || Device.DeviceConfiguration == null)
            {
                return;
            }

            WidgetDefinition = Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            if (WidgetDefinition == null || Device.ResourceProvider == null)
            {
                return;
            }
            Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            Title = Device.ResourceProvider.GetString(WidgetDefinition.Label);

            // Recorded before showing, since ShowDialog does not return until the window has
            // closed.
            _PopupDictionary[widgetName] = this;
            if (WidgetDefinition.IsModalDialog)
            {
                ShowDialog();
            }
            else
            {
                Show();
            }            
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            if (Device != null && Device.ResourceProvider != null)
            {
                Title = Device.ResourceProvider.GetString(WidgetDefinition.Label);
            }
        }

        #endregion


        public void Remove(string widgetName)
        {
        }


        public void RemoveAll()
        {
        }

        #region Dispose

        public override void WindowClosed(object sender, EventArgs e)
        {
            if (Device != null && Device.ResourceProvider != null)
            {
                Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            }

            String toremove = null;
            // Finds the name whose window is the sender by reference; the loop breaks before
            // removal, so the dictionary is not modified while it is being enumerated.
            foreach (KeyValuePair<string, DeviceWidgetWindow> kvp in _PopupDictionary)
            {
                if (kvp.Value == sender)
                {
                    toremove = kvp.Key;
                    break;
                }
            }

            if (toremove != null && _PopupDictionary.ContainsKey(toremove))
            {
                _PopupDictionary.Remove(toremove);
            }
            // Detaching here keeps a later Closed event from reaching this handler again.
            Closed -= WindowClosed;
        }

        protected override void Dispose(bool disposable)
        {
            base.Dispose(disposable);
        }

        #endregion
    }
}

/*
 * Defines the HFVM device user interface and its configuration change manager. The device creates
 * an HFVMConfigChangeManager in its constructor. When initialized it loads the manager's change
 * counter map from the application data entry "ChangeCounterMap", and on dispose it writes the map
 * back to the same entry, so the counters round-trip through the application data. LaunchUseCase
 * opens method and read-dialog popups itself only when the application reports private dialogs
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using SOLRELIO.Common;
using System.Windows.Forms;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Client;
using System.Windows.Interop;
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTMOrionHFVM
{
    public class DTMHFVMUIDevice : DTMUIDevice
    {
        /// <summary>
        /// Property to hold the DTM Object
        /// </summary>
        public IHFVMDeviceDtm DeviceDTM { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="dataSource"></param>
        /// <param name="logger"></param>
        public DTMHFVMUIDevice(IDPIContainer container, IDataSource dataSource, ILogger logger) : base(container, dataSource, logger)
        {
            _Log = logger;
            // The manager is created with monitor interval 6 and handed to the base class through
            // InitializeConfigChangeManager; Initialize and Dispose work on this same field.
            _ConfigChangeManager = new HFVMConfigChangeManager(this, 6, logger);
            InitializeConfigChangeManager(_ConfigChangeManager);
        }

        /// <summary>
        /// Method is used to initialize the device ui.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (_ConfigChangeManager != null)
            {
                // The stored map is read only after base.Initialize, and whatever string comes
                // back, an empty one included, is passed on as the manager's starting data.
                string xml = _Application.GetApplicationData("ChangeCounterMap");
                _ConfigChangeManager.SetChangeCounterConfigurationData(xml);
            }
        }
        public override bool ValidateBeforeWrite()
        {
            // Validation never blocks a write on this device.
            return true;
        }
        public override bool LaunchUseCase(string useCaseName, PopupType popupType)
        {
            _Log.EnterBlockMessage("Entering : DTMUIDevice::LaunchUseCase");

            if (string.IsNullOrEmpty(useCaseName))
            {
                _Log.Error(string.Format("DTMUIDevice::LaunchUseCase: useCaseName attribute is Empty, Failed to Launch UseCase for the parameter {0},Returning False", useCaseName));                
                return false;
            }
            // When _Application is null or not an IDTMUIApplication nothing is launched, yet the
            // method still returns true; an empty name is the only false result.
            if (_Application != null && _Application is IDTMUIApplication)
            {
                if ((_Application as IDTMUIApplication).IsPrivateDialogEnabled())
                {
                    switch (popupType)
                    {
                        case PopupType.Method:
                            // The method popup works on the application's device and the read
                            // dialog on this device; each window is disposed when its using block
                            // ends.
                            using (var w = new MethodPopupWindow(_Application.Device))
                            {
                                w.LaunchMethodWidget(useCaseName);
                            }
                            break;
                        case PopupType.MdvReadDialog:
                            using (var w = new DTMPopupWindow(this))
                            {
                                // The title is the localized text for the use-case name, or the
                                // raw name when there is no resource provider.
                                w.Title = _ResourceProvider == null ? useCaseName : _ResourceProvider.GetString(useCaseName);
                                w.Launch(useCaseName);
                            }
                            break;
                        // Other popup types go to the UI framework's launch (method window, dialog or window).
                        default:
                            base.LaunchUseCase(useCaseName, popupType);
                            break;
                    }
                    
                }
                else
                {
                    // With private dialogs disabled, the restricted-access handler receives the
                    // request instead of any window being opened.
                    _OnPrivateDialogAccessRistricted(useCaseName, popupType);
                }
            }
            _Log.LeaveBlockMessage("Leaving : DTMUIDevice::LaunchUseCase");
            return true;
        }
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_Application != null)
                {
                    if (_ConfigChangeManager != null)
                    {
                        // The map is saved under the same key that Initialize reads, and only when
                        // disposing with an application present.
                        string mapStr = _ConfigChangeManager.GetChangeCounterConfigurationData();
                        _Application.SetApplicationData("ChangeCounterMap", mapStr);
                    }
                }
                else
                {
                    _Log.Error("DTMHFVMUIDevice::Dispose: DTMUIApplication pointer is null");
                }
            }
            base.Dispose(disposable);
        }
    }

    public class HFVMConfigChangeManager : ConfigChangeManager
    {
        List<string> features = new List<string>()
        {
            "PetroleumMeasurementFeature_Hart"
        };

        public HFVMConfigChangeManager(IDevice device, int monitorInterval, ILogger logger) : base(device, monitorInterval, logger) { }

        public override List<string> GetConfigParameterList()
        {
            // A new single-entry list is built on each call, so a caller that changes it does not
            // affect later calls.
            List<string> plist = new List<string>()
            {
                "ResetConfigChangedFlag"
            };
            return plist;
        }
    }
}

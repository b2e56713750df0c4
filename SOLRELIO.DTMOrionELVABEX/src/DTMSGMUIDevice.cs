/*
 * Extends the DTM UI device with a change-counter manager whose state carries over between
 * sessions. The constructor creates and registers the manager. Initialize loads its serialized map
 * from the application's data under the key ChangeCounterMap, and Dispose writes the map back
 * under the same key. LaunchUseCase opens use cases in private popup windows when the UI
 * application allows private dialogs, and otherwise hands them to a restriction handler.
 * Validation never blocks a write here.
 */
using System;
using System.Text;
using System.Windows;

using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Core;
using SOLRELIO.Controls;

namespace SOLRELIO.DTMOrionELVABEX
{
    public class DTMSGMUIDevice : DTMUIDevice
    {

        #region Properties
        public ISGMDeviceDtm DeviceDTM { get; set; }
        #endregion

        #region Constructor & Destructor
        public DTMSGMUIDevice(IDPIContainer container, IDataSource dataSource, ILogger logger): base(container, dataSource, logger)
        {
            _Log = logger;
            // The manager must exist before InitializeConfigChangeManager hands it to the base
            // class.
            _ConfigChangeManager = new ELVABEXConfigChangeManager(this, (int)6, logger);
            InitializeConfigChangeManager(_ConfigChangeManager);
        }

        #endregion Constructor & Destructor

        #region Overridden Members

        public override void Initialize()
        {
            // The saved map is read after base initialization and applied to the manager; Dispose
            // stores the updated map under the same key.
            base.Initialize();

            if (_ConfigChangeManager != null)
            {
                string serializedConfigChangeCounterMap = _Application.GetApplicationData("ChangeCounterMap");

                _ConfigChangeManager.SetChangeCounterConfigurationData(serializedConfigChangeCounterMap);
            }
        }

        public override bool ValidateBeforeWrite()
        {
            return true;
        }

        public override bool LaunchUseCase(string useCaseName, PopupType popupType)
        {
            _Log.EnterBlockMessage("Entering : DTMUIDevice::LaunchUseCase");

            // An empty or null name is the only case that returns false. Every other path returns
            // true, including a missing or non-UI application that launches nothing.
            if (String.IsNullOrEmpty(useCaseName))
            {
                _Log.Error(string.Format("DTMUIDevice::LaunchUseCase: useCaseName attribute is Empty, Failed to Launch UseCase for the parameter {0},Returning False", useCaseName));
                return false;
            }
            {
                if (_Application != null)
                {
                    if (_Application is IDTMUIApplication)
                    {
                        // Without private-dialog permission nothing is opened, and
                        // _OnPrivateDialogAccessRistricted receives the request instead.
                        if ((_Application as IDTMUIApplication).IsPrivateDialogEnabled())
                        {
                            switch (popupType)
                            {
                                case PopupType.Method:
                                   {
                                        // The using block disposes the popup as soon as
                                        // LaunchMethodWidget returns.
                                        using (MethodPopupWindow methodPopupWindow = new MethodPopupWindow(_Application.Device))
                                        {
                                            methodPopupWindow.LaunchMethodWidget(useCaseName);
                                        }
                                    }
                                    break;
                                case PopupType.Menu:
                                   {
                                        using (DTMPopupWindow dtmPopupWindow = new DTMPopupWindow(this))
                                        {
                                            // With no resource provider the raw use-case name
                                            // becomes the title; otherwise the name is used as a
                                            // resource key.
                                            dtmPopupWindow.Title = _ResourceProvider == null ? useCaseName : _ResourceProvider.GetString(useCaseName);
                                            dtmPopupWindow.Launch(useCaseName);
                                        }
                                    }
                                    break;
                                default:
                                    // Popup types other than Method and Menu fall back to the base
                                    // implementation.
                                    base.LaunchUseCase(useCaseName, popupType);
                                    break;
                            }
                        }
                        else
                        {
                            _OnPrivateDialogAccessRistricted(useCaseName, popupType);
                        }
                    }
                }

            }
            _Log.LeaveBlockMessage("Leaving : DTMUIDevice::LaunchUseCase");

            return true;
        }

        /// <summary>
        /// Disposes DTMUIDevice instance
        /// </summary>
        /// <param name="disposable"></param>
        protected override void Dispose(Boolean disposable)
        {
            if (disposable)
            {
                //save change counter data to appdata.
                if (_Application != null)
                {
                    if (_ConfigChangeManager != null)
                    {
                        // The map is saved only when disposing with an application present. A null
                        // application only logs an error, and disposal with false skips saving.
                        string serializedConfigChangeCounterMap = _ConfigChangeManager.GetChangeCounterConfigurationData();

                        _Application.SetApplicationData("ChangeCounterMap", serializedConfigChangeCounterMap);

                    }
                }
                else
                {
                    _Log.Error("DTMSGMUIDevice::Dispose: DTMUIApplication pointer is null");
                }
            }
            base.Dispose(disposable);
        }
        #endregion
    }
}

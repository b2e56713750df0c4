/*
 * Adapts the generic DTM UI device for this device: it keeps config change counters across
 * sessions, stops writes while the device reports a write lock, and opens use cases in popup
 * windows. The constructor creates a GDMConfigChangeManager and hands it to the base class.
 * Initialize, after base.Initialize(), loads that manager's counter map from the application data
 * entry "ChangeCounterMap". Dispose(true) saves the map back under the same entry for the next
 * session.
 */
using System;
using SOLRELIO.Util;

using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Controls;
using SOLRELIO.Client;


namespace SOLRELIO.DTMOrionGDM
{
    public class DTMGDMUIDevice : DTMUIDevice
    {
        public IGDMDeviceDtm DeviceDTM { get; set; }


        public DTMGDMUIDevice(IDPIContainer container, IDataSource dataSource, ILogger logger)
            : base(container, dataSource, logger)
        {
            _Log = logger;

            _ConfigChangeManager = new GDMConfigChangeManager(this, 6, logger);
            // One manager instance is shared by the base class, Initialize and Dispose, so the
            // counter map that is loaded is the same one that is later saved.
            base.InitializeConfigChangeManager(_ConfigChangeManager);
        }

        public override void Initialize()
        {
            base.Initialize();

            if (_ConfigChangeManager != null)
            {
                // Restores the counter map that Dispose stored in an earlier session, and passes
                // the returned string on unchanged.
                string xml = _Application.GetApplicationData("ChangeCounterMap");
                _ConfigChangeManager.SetChangeCounterConfigurationData(xml);
            }

        }

        /// <summary>
        /// Returns true only if every widget's hot items either lack phys_write_locking or hold a
        /// nonzero value. An empty widget collection returns false, and so does any widget whose
        /// hot item collection is null.
        /// </summary>
        public override bool ValidateBeforeWrite()
        {
            bool ret = false;
            foreach (IWidgetController wc in this.WidgetCollection)
            {
                ItemValueCollection items = wc.GetHotItems();

                if (items == null)
                {
                    _Log.Error("DTMGDMUIDevice :: ValidateBeforeWrite : valueCollection is NUll");

                    return ret;
                }

                if (items.Contains("phys_write_locking"))
                {
                    // When the lock value is 0, the widget's hot item collection is replaced by a
                    // single phys_write_locking = 0 item and written asynchronously with an empty
                    // callback. The scan then stops and returns false without waiting for that
                    // write.
                    if (Convert.ToInt16(items["phys_write_locking"].Value) == 0)
                    {
                        ret = false;
                        items.Clear();
                        items.Add(new ItemValue("phys_write_locking", 0));
                        base.WriteAsync(new OperationContext(), items, delegate(WriteResponse writeResponse)
                      { });

                        break;
                    }
                    else
                        ret = true;
                }
                else
                {
                    ret = true;
                }
            }

            return ret;
        }
        public override bool LaunchUseCase(string useCaseName, PopupType popupType)
        {
            _Log.EnterBlockMessage("Entering : DTMUIDevice::LaunchUseCase");

            // Only a null or empty name returns false. Every other path returns true, including
            // restricted private dialogs and an _Application that is null or not an
            // IDTMUIApplication.
            if (string.IsNullOrEmpty(useCaseName))
            {
                _Log.Error(string.Format("DTMUIDevice::LaunchUseCase: useCaseName attribute is Empty, Failed to Launch UseCase for the parameter {0},Returning False", useCaseName));
                return false;
            }

            if (_Application != null && _Application is IDTMUIApplication)
            {
                if ((_Application as IDTMUIApplication).IsPrivateDialogEnabled() == true)
                {

                    if (popupType == PopupType.Method)
                    {
                        // The using block disposes the method window as soon as LaunchMethodWidget
                        // returns.
                        using (MethodPopupWindow popupwindow = new MethodPopupWindow(_Application.Device))
                        {
                            popupwindow.LaunchMethodWidget(useCaseName);
                        }
                    }
                    else if (popupType == PopupType.Dialog)
                    {

                        using (DTMPopupWindow popupwindow = new DTMPopupWindow(this))
                        {
                            // Uses the localized string for the use case name when a resource
                            // provider exists, and the raw name otherwise.
                            popupwindow.Title = _ResourceProvider == null ? useCaseName : _ResourceProvider.GetString(useCaseName);
                            popupwindow.Launch(useCaseName);
                        }

                    }
                    else
                    {
                        base.LaunchUseCase(useCaseName, popupType);
                    }
                }
                else
                {
                    // Hands restricted requests to _OnPrivateDialogAccessRistricted instead of
                    // opening a window.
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
                        // Saved under the same key that Initialize reads, but only on explicit
                        // disposal and only while _Application is set.
                        string xml = _ConfigChangeManager.GetChangeCounterConfigurationData();
                        _Application.SetApplicationData("ChangeCounterMap", xml);
                    }
                }
                else
                {
                    _Log.Error("DTMGDMUIDevice::Dispose: DTMUIApplication pointer is null");
                }
            }

            base.Dispose(disposable);

        }

    }
}

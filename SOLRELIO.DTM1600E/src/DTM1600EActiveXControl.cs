/*
 * A COM-visible WinForms control that hosts a WPF container view for one device DTM function
 * inside a docked panel. Init builds a 1600E logger, UI application and ActiveX helper from the
 * DTM object, then queues InvokeMethod on the panel's message loop. InvokeMethod picks and creates
 * the container host and puts it in an element host. Upload, online-state and language
 * notifications reach the view through _CtrlHost and _DPIUIApplication, so view updates are
 * skipped until InvokeMethod has run. PrepareToRelease refuses release while a method overlay is
 * open, and Dispose tears down the WPF host on its dispatcher thread before disposing the
 * application and helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Jigfdt.Fdt100;
using System.Windows.Forms.Integration;
using SOLRELIO.DTM1600;
using SOLRELIO.DTM;
using SOLRELIO.Core;
using SOLRELIO.Client;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600E
{
    [ComVisible(true),
    ProgId("SOLRELIO.DTM1600E.DTM1600EActiveXControl"),
    Guid("CAF67998-C19D-4E7B-9611-411101F6DCC3"),
    ClassInterface(ClassInterfaceType.None)
    ]
    public partial class DTM1600EActiveXControl : UserControl, IDTM1600EActiveXControl
    {
        #region Member
        /// <summary>
        /// Both function ids make InvokeMethod build the 1600E container, but only the online id
        /// lets OnOnlineStateChanged act.
        /// </summary>
        private const int FunctionIdOnlineStatus = DeviceDTMBase.OnlineFunctionId;
        private const int FunctionIdConfiguration = 2;

        /// <summary>
        /// Null until InvokeMethod runs and again after CleanUpActiveXControl; the Dispatcher of
        /// its Child decides which thread may touch the view.
        /// </summary>
        private SOLRELIOElementHost _CtrlHost;
        private DTMActiveXHelper _ActiveXHelper;
        /// <summary>
        /// Created in Init; its FunctionID selects the container type and gates online-state
        /// handling.
        /// </summary>
        protected IDTMUIApplication _DPIUIApplication;
        protected String _AbsolutePath = String.Empty;
        /// <summary>
        /// Starts as the class logger and is replaced by a DTM1600ELogger in Init, so earlier
        /// messages go to the class logger.
        /// </summary>
        protected NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        public DTM1600EActiveXControl()
        {
            InitializeComponent();
            // Default size 750 by 600; the panel is docked Fill, so the hosted view takes this
            // size.
            this.Height = 600;
            this.Width = 750;
            // The directory of the executing assembly's code base, later passed as the package
            // path by GetPackageAssemblyInfo.
            _AbsolutePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            //CodeBase cotains file:\\ prefix, which cannot be used to create root path. So remove it.
            if (_AbsolutePath.Contains("file:\\"))
                _AbsolutePath = _AbsolutePath.Replace("file:\\", String.Empty);

        }

        /// <summary>
        /// Runs only when Dispose() was not called, since that call suppresses finalization; it
        /// releases just the base control, bypassing this class's override.
        /// </summary>
        ~DTM1600EActiveXControl()
        {
            base.Dispose(false);
        }

        #region "IDTM1600EActiveXControl Members"
        /// <summary>
        /// IDTM1600EActiveXControl OnUploadFinished method
        /// </summary>
        public void OnUploadFinished()
        {
            // Nothing can be refreshed before Init has created the application and InvokeMethod
            // has created the host.
            if ((null == _CtrlHost) || (null == _CtrlHost.Child) || (null == _DPIUIApplication) || (null == _DPIUIApplication.Device))
            {
                return;
            }

            // CheckAccess is true only on the WPF child's dispatcher thread, where view objects
            // may be touched directly.
            if (_CtrlHost.Child.Dispatcher.CheckAccess())
            {
                // The device is refreshed first, then the active widget of the parameter view.
                _DPIUIApplication.Device.RefreshControl();

                if (null == _CtrlHost || null == _CtrlHost.Child)
                {
                    _Log.Error("DTM1600EActiveXControl:: OnUploadFinished : Element Host is null");
                    return;
                }

                // If the child is not a ContainerHost, or its content is not a ParameterizeView,
                // only the device refresh has happened and an error is logged.
                ContainerHost container = _CtrlHost.Child as ContainerHost;
                if (null == container)
                {
                    _Log.Error("DTM1600EActiveXControl:: OnUploadFinished : Container Host is null");
                    return;
                }

                ParameterizeView paraView = container.ContentView as ParameterizeView;
                if (null == paraView)
                {
                    _Log.Error("DTM1600EActiveXControl:: OnUploadFinished : Parameterize View is null");
                    return;
                }
                paraView.RefreshActiveWidget();
            }
            else
            {
                // Off the UI thread the device refresh still runs on the caller's thread, and only
                // the view work is marshalled.
                _DPIUIApplication.Device.RefreshControl();

                // Invoke blocks until the lambda finishes on the dispatcher thread; the null
                // checks are repeated inside because the lambda runs later, on another thread.
                _CtrlHost.Child.Dispatcher.Invoke((System.Action)(() =>
                {
                    if (null == _CtrlHost || null == _CtrlHost.Child)
                    {
                        _Log.Error("DTM1600EActiveXControl:: OnUploadFinished : Element Host is null");
                        return;
                    }

                    ContainerHost container = _CtrlHost.Child as ContainerHost;
                    if (null == container)
                    {
                        _Log.Error("DTM1600EActiveXControl:: OnUploadFinished : Container Host is null");
                        return;
                    }

                    ParameterizeView paraView = container.ContentView as ParameterizeView;
                    if (null == paraView)
                    {
                        _Log.Error("DTM1600EActiveXControl:: OnUploadFinished : Parameterize View is null");
                        return;
                    }
                    paraView.RefreshActiveWidget();

                }));
            }




        }

        /// <summary>
        /// IDTM1600EActiveXControl OnOnlineStateChanged method
        /// </summary>
        /// <param name="state"></param>
        public void OnOnlineStateChanged(bool state)
        {
            // Only an instance opened for the online function reacts; other instances leave both
            // the view and the device status unchanged.
            if ((null != _DPIUIApplication) && (_DPIUIApplication.FunctionID == FunctionIdOnlineStatus))
            {
                if (null != _CtrlHost && null != _CtrlHost.Child)
                {
                    // The container is told first; then the device status becomes Online for true
                    // and Offline for false, even when no container exists yet.
                    IContainerHost containerHost = _CtrlHost.Child as IContainerHost;
                    if (null != containerHost)
                    {
                        containerHost.OnOnlineStateChanged(state);
                    }
                }
                _DPIUIApplication.Device.DeviceCommunicationStatus = state ? CommunicationStatus.Online : CommunicationStatus.Offline;
            }
        }

        /// <summary>
        /// Forwards the language id to the UI application; before Init it only logs at debug level.
        /// </summary>
        public void OnLanguageChanged(int languageID)
        {
            if (null != _DPIUIApplication)
            {
                _DPIUIApplication.OnLanguageChanged(languageID);
            }
            else
            {
                _Log.Debug("DTM1600EActiveXControl::OnLanguageChanged : DPIUIApplication is null");
            }
        }
        /// <summary>
        /// Initilizes DTM
        /// </summary>
        /// <param name="invokeId"></param>
        /// <param name="functionCall"></param>
        /// <param name="dtm"></param>
        /// <returns></returns>
        public bool Init(String invokeId, String functionCall, IDtm dtm)
        {
            // Anything that is not an I1600DeviceDtm is rejected with false before any state is
            // created.
            if ((null == dtm) || (!(dtm is I1600DeviceDtm)))
            {
                return false;
            }

            I1600DeviceDtm bo1600E = dtm as I1600DeviceDtm;

            // From here on, every log call in this control goes through the 1600E logger built on
            // the DTM object.
            _Log = new DTM1600ELogger(bo1600E);

            AssemblyPackageInformation packageInfo = GetPackageAssemblyInfo();

            _DPIUIApplication = new DTM1600EUIApplication(bo1600E, _Log, invokeId, packageInfo);

            _ActiveXHelper = new DTMActiveXHelper(invokeId, _DPIUIApplication, _Log);

            // The helper receives the function call and this control; its result decides whether a
            // container is ever built.
            bool success = _ActiveXHelper.Init(functionCall, this);
            
            if (success)
            {
                _Log.Debug("DTM1600EActiveXControl::Init:ActiveXHelper : Init is sucessful");
                // BeginInvoke posts InvokeMethod to the panel thread's queue and returns at once,
                // so Init returns true before the container exists.
                panelContainer.BeginInvoke(new InvokeDelegate(this.InvokeMethod));
            }


            return success;
        }

        /// <summary>
        /// Prepares DTM to be released
        /// </summary>
        /// <returns></returns>
        public bool PrepareToRelease()
        {
            // methodRunning carries the dispatcher lambda's finding back to this thread;
            // reqToCloseDTM stays false unless the helper allows closing.
            bool methodRunning = false;
            bool reqToCloseDTM = false;
            IContainerHost containerHost = null;
            // Without a host, the method check is skipped and the helper decides alone, with
            // containerHost null.
            if (null != _CtrlHost && null != _CtrlHost.Child)
            {
                if (_CtrlHost.Child.Dispatcher.CheckAccess())
                {
                    containerHost = (null != _CtrlHost && null != _CtrlHost.Child) ? _CtrlHost.Child as IContainerHost : null;
                    var paraView = containerHost.ContentView as ParameterizeView;
                    // A MethodOverlayWidget as the selected popup launcher means a device method
                    // is in progress, so the user is told and false keeps the DTM open.
                    if (null != paraView && null != paraView.ViewModel && null != paraView.ViewModel.SelectedPopupLanucher && paraView.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                    {
                        _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button4, false);
                        return reqToCloseDTM;
                    }
                }
                else
                {


                    // Invoke blocks, so methodRunning and containerHost are set before they are
                    // read below.
                    _CtrlHost.Child.Dispatcher.Invoke((System.Action)(() =>
                    {
                        containerHost = (null != _CtrlHost && null != _CtrlHost.Child) ? _CtrlHost.Child as IContainerHost : null;
                        if (null != containerHost)
                        {
                            var paraView = containerHost.ContentView as ParameterizeView;
                            if (null != paraView && null != paraView.ViewModel && null != paraView.ViewModel.SelectedPopupLanucher && paraView.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                            {
                                _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button4, false);
                                // This return leaves only the lambda, so the flag stops
                                // release below while a method is running.
                                methodRunning = true;
                                return;
                            }
                        }
                    }));
                    if (methodRunning)
                    {
                        return reqToCloseDTM;
                    }

                }
            }
            // The helper decides whether closing may proceed, given the container found above;
            // without a helper the answer stays false.
            if (null != _ActiveXHelper)
            {
                reqToCloseDTM = _ActiveXHelper.PrepareToRelease(containerHost);
            }
            _Log.Warn("DTM1600EActiveXControl::PrepareToRelease" + reqToCloseDTM.ToString());
            return reqToCloseDTM;


        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Get the typical package information consists of package name,version,path and token key.
        /// </summary>
        /// <returns></returns>
        private AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Same package name, version and key as DeviceConfigDTM uses, but the path comes from
            // the assembly code base.
            return new AssemblyPackageInformation("SOLRELIO.DTM1600EPackage", "1.0.25.0", "41580488ad88fd65", _AbsolutePath);


        }

        public delegate void InvokeDelegate();

        /// <summary>
        /// Called through BeginInvoke from Init. The configuration and online functions get the
        /// 1600E-specific container (the 1600E screens' templates), and every other function gets the
        /// generic one.
        /// </summary>
        public void InvokeMethod()
        {
            IContainerHost containerHost = null;
            if (_DPIUIApplication.FunctionID == FunctionIdConfiguration || _DPIUIApplication.FunctionID == FunctionIdOnlineStatus)
            {
                // The cast is to DTM1600EUIApplication, which Init always creates, to reach the
                // DTM object for the 1600E container.
                containerHost = new SOLRELIO.DTM1600RALTEVIO.DTM1600EContainerHost((_DPIUIApplication as DTM1600EUIApplication)._DtmBO, _DPIUIApplication, _Log);
            }
            else
            {
                containerHost = new ContainerHost(_DPIUIApplication, _Log);
            }

            //Update Control Factory for 1600E 
            var dFactory = _DPIUIApplication.Device.ControlFactory as DtmDeviceControlFactory;
            // Only a DtmDeviceControlFactory gets the new container as its resource element; other
            // factories are left unchanged.
            if (null != dFactory)
            {
                dFactory.ResourceElement = containerHost;
            }

            // The container is initialized for the function id before it is wrapped in the element
            // host and added to the panel.
            containerHost.Initialize(_DPIUIApplication.FunctionID);
            _CtrlHost = new SOLRELIOElementHost();
            _CtrlHost.Child = (System.Windows.UIElement)containerHost;
            _CtrlHost.Dock = DockStyle.Fill;
            panelContainer.Controls.Add(_CtrlHost);
        }
        #endregion "Helper Methods"

        /// <summary>
        /// Runs the full disposal and then suppresses finalization, so the finalizer's base-only
        /// dispose never follows.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region "IDispose"
        /// <summary>
        /// For true, the WPF cleanup runs at once on its own thread or is queued otherwise, while
        /// the application and helper are disposed and cleared immediately.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            // On the finalizer thread the destructor already disposes the base.
            if (!disposable)
            {
                return;
            }
            if ((null != _CtrlHost && null != _CtrlHost.Child))
            {
                if (_CtrlHost.Child.Dispatcher.CheckAccess())
                {
                    CleanUpActiveXControl();
                }
                else
                {
                    // BeginInvoke does not wait, so the host may still exist when this method
                    // returns.
                    _CtrlHost.Child.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                    , (System.Action)(() =>
                    {
                        CleanUpActiveXControl();
                    }));
                }
            }

            if (null != _DPIUIApplication)
            {
                _DPIUIApplication.Dispose();
                _DPIUIApplication = null;
            }

            if (null != _ActiveXHelper)
            {
                _ActiveXHelper.Dispose();
                _ActiveXHelper = null;
            }
            base.Dispose(disposable);
            GC.Collect();
        }

        /// <summary>
        /// Disposes and detaches the element host, disposes the panel and designer components, and
        /// nulls both fields; the _CtrlHost check makes a second call do nothing.
        /// </summary>
        private void CleanUpActiveXControl()
        {
            if (null != _CtrlHost)
            {
                _CtrlHost.Dispose();
                _CtrlHost.Parent = null;
                panelContainer.Controls.Remove(_CtrlHost);
                panelContainer.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
                panelContainer = null;
                _CtrlHost = null;
            }
        }
        #endregion
    }
}

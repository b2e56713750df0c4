/*
 * Hosts the HFVM device UI as a COM-visible Windows Forms control that a frame creates and drives
 * through the DTM. Init checks the DTM, builds the logger, the UI application object and the
 * ActiveX helper, and then queues InvokeMethod. InvokeMethod wraps a ContainerHost in an element
 * host inside the panel. Until that queued call runs, _CtrlHost is null, so the online, upload and
 * release callbacks skip their UI work. The callbacks and PrepareToRelease run directly on the UI
 * dispatcher's thread and marshal onto it from any other thread. Dispose tears down the host, the
 * application object and the helper, in that order.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using Jigfdt.Fdt100;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace SOLRELIO.DTMOrionHFVM
{
    /// <summary>
    /// ActiveX control class for HFVM HART DTM
    /// </summary>
    [ComVisible(true)]
    [Guid("B3EBB21D-81B0-4A6D-969A-190A4AE0FC78")]
    [ProgId("SOLRELIO.DTMOrionHFVM.DTMHFVMActiveXControl")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DTMHFVMActiveXControl : UserControl, IDTMHFVMActiveXControl
    {
        #region Member Variables

        /// <summary>
        /// Base element host
        /// </summary>
        private SOLRELIOElementHost _CtrlHost;

        /// <summary>
        /// Active X Helper object
        /// </summary>
        private DTMActiveXHelper _ActiveXHelper;

        /// <summary>
        /// SOLRELIO UI Application object
        /// </summary>
        protected IDTMUIApplication _DPIUIApplication;

        /// <summary>
        /// Logger
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// absolute path of dtm
        /// </summary>
        protected string _AbsolutePath = string.Empty;

        /// <summary>
        /// container
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Container
        /// </summary>
        private Panel panelContainer;

        #endregion

        #region Constructor/Deconstructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DTMHFVMActiveXControl()
        {
            InitializeComponent();
            Height = 600;
            Width = 750;
            _AbsolutePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (_AbsolutePath.Contains("file:\\"))
            {
                _AbsolutePath = _AbsolutePath.Replace("file:\\", string.Empty);
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DTMHFVMActiveXControl()
        {
            // Calls the base implementation directly, so the managed cleanup in the override below
            // never runs during finalization.
            base.Dispose(false);
        }
        #endregion

        #region IDtmActiveXControl
        /// <summary>
        /// Online state change call back
        /// </summary>
        /// <param name="state">Boolean</param>
        public void OnOnlineStateChanged(bool state)
        {
            // Online state is only passed on when the UI was opened for the online function; any
            // other function ignores the call, and so does a control whose Init failed.
            if (_DPIUIApplication == null ||
                _DPIUIApplication.FunctionID != DeviceDTMBase.OnlineFunctionId)
            {
                return;
            }
            // The container is told first, and then the device status follows the state (true
            // gives Online, false gives Offline).
            if ((_CtrlHost != null) && (_CtrlHost.Child != null))
            {
                ContainerHost containerHost = _CtrlHost.Child as ContainerHost;
                if (containerHost != null)
                {
                    containerHost.OnOnlineStateChanged(state);
                }
            }
            _DPIUIApplication.Device.DeviceCommunicationStatus = state ? CommunicationStatus.Online : CommunicationStatus.Offline;
        }

        /// <summary>
        /// Language change call back
        /// </summary>
        /// <param name="languageID">Int</param>
        public void OnLanguageChanged(int languageID)
        {
            if (_DPIUIApplication != null)
            {
                _DPIUIApplication.OnLanguageChanged(languageID);
            }
            else if (_Log != null)
            {
                _Log.Error("DTMHFVMActiveXControl::OnLanguageChanged: DPIUIApplication pointer is NULL.");
            }
        }

        /// <summary>
        /// OnUploadFinished
        /// </summary>
        public void OnUploadFinished()
        {
            // Nothing is done until Init has succeeded and InvokeMethod has placed a host with a
            // child.
            if (_CtrlHost == null || _CtrlHost.Child == null || _DPIUIApplication == null || _DPIUIApplication.Device == null)
            {
                return;
            }

            // On the UI thread the refresh runs inline; from any other thread the widget refresh
            // is marshalled with a blocking Invoke.
            if (_CtrlHost.Child.Dispatcher.CheckAccess())
            {
                // The device refresh runs before the active widget is refreshed, so the widget
                // shows refreshed device data.
                _DPIUIApplication.Device.RefreshControl();
                // The host is checked again because RefreshControl runs between the first guard
                // and this point.
                if (_CtrlHost == null || _CtrlHost.Child == null)
                {
                    _Log.Error("DTMHFVMActiveXControl:: OnUploadFinished : Element Host is null");
                    return;
                }
                ContainerHost hostControl = _CtrlHost.Child as ContainerHost;
                if (hostControl == null)
                {
                    _Log.Error("DTMHFVMActiveXControl:: OnUploadFinished : Container Host is null");
                    return;
                }
                ParameterizeView parameterizeView = hostControl.ContentView as ParameterizeView;
                if (parameterizeView == null)
                {
                    _Log.Error("DTMHFVMActiveXControl:: OnUploadFinished : Parameterize View is null");
                    return;
                }
                parameterizeView.RefreshActiveWidget();
            }
            else
            {
                // Here the device refresh runs on the calling thread; only the widget lookup and
                // refresh run on the UI thread.
                _DPIUIApplication.Device.RefreshControl();
                //Created delegate for changing widget states
                _CtrlHost.Child.Dispatcher.Invoke(new Action(() =>
                {
                    if (_CtrlHost == null || _CtrlHost.Child == null)
                    {
                        _Log.Error("DTMHFVMActiveXControl:: OnUploadFinished : Element Host is null");
                        return;
                    }
                    ContainerHost hostControl = _CtrlHost.Child as ContainerHost;
                    if (hostControl == null)
                    {
                        _Log.Error("DTMHFVMActiveXControl:: OnUploadFinished : Container Host is null");
                        return;
                    }
                    ParameterizeView parameterizeView = hostControl.ContentView as ParameterizeView;
                    if (parameterizeView == null)
                    {
                        _Log.Error("DTMHFVMActiveXControl:: OnUploadFinished : Parameterize View is null");
                        return;
                    }
                    parameterizeView.RefreshActiveWidget();
                }));
            }
        }

        #endregion

        #region IDtmActiveXControl Methods

        /// <summary>
        /// Initializing method of HFVM Active X
        /// </summary>
        /// <param name="invokeId">Invoke ID</param>
        /// <param name="functionCall">Function call</param>
        /// <param name="dtm">Owning DTM</param>
        /// <returns>Init Success/Failure flag</returns>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            // A null DTM or one that is not IHFVMDeviceDtm returns false before any field is set,
            // so every later callback sees null objects and returns early.
            if (dtm == null || !(dtm is IHFVMDeviceDtm))
            {
                return false;
            }
            IHFVMDeviceDtm bo = dtm as IHFVMDeviceDtm;
            // Log output from this control goes through the DTM object itself.
            _Log = new DTMHFVMLogger(bo);

            AssemblyPackageInformation pkgInfo = GetPackageAssemblyInfo();

            // Initializing Element Host Logic
            _DPIUIApplication = new DTMHFVMUIApplication(bo, _Log, invokeId, pkgInfo);
            _ActiveXHelper = new DTMActiveXHelper(invokeId, _DPIUIApplication, _Log);
            // The helper gets the function call and this control; the UI is only built if it
            // reports success.
            bool initSuccess = _ActiveXHelper.Init(functionCall, this);
            if (initSuccess)
            {
                _Log.Debug("DTMHFVMActiveXControl::Init:ActiveXHelper : Init is sucessful");
                // BeginInvoke queues InvokeMethod on the panel's thread, so the UI is created
                // after Init has returned true to the caller.
                panelContainer.BeginInvoke(new InvokeDelegate(InvokeMethod));
            }
            return initSuccess;
        }

        /// <summary>
        /// Method to get the package information
        /// </summary>
        /// <returns>AssemblyPackageInformation</returns>
        private AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Uses the directory found in the constructor; the other arguments are passed as they
            // stand.
            return new AssemblyPackageInformation("SOLRELIO.OrionHFVMPackage", "2.0.0.0", "3d18cfee182f312c", _AbsolutePath);
        }
        /// <summary>
        /// Prepare the DTM Active X to release
        /// </summary>
        /// <returns>true/false</returns>
        public bool PrepareToRelease()
        {
            // Stays false unless the helper is reached and agrees to the release.
            bool returnValue = false;
            ContainerHost containerHost = null;
            bool methodInProgress = false;

            // Same-thread case. The running-method check below is made inline before the helper is
            // asked.
            if (_CtrlHost != null && _CtrlHost.Child != null && _CtrlHost.Child.Dispatcher.CheckAccess())
            {
                containerHost = _CtrlHost != null && _CtrlHost.Child != null ? _CtrlHost.Child as ContainerHost : null;
                ParameterizeView control = containerHost.ContentView as ParameterizeView;

                // A MethodOverlayWidget as the selected popup means a device method is running.
                // The user is shown a message and the release is refused with false.
                if (control != null && control.ViewModel != null && control.ViewModel.SelectedPopupLanucher != null &&
                    control.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                {
                    _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK,
                                                            MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Second,
                                                            false);
                    return returnValue;
                }
            }
            else
            {
                // If no host was ever created, both branches are skipped and the helper receives a
                // null container.
                if ((_CtrlHost != null) && (_CtrlHost.Child != null))
                {
                    // Cross-thread case: the check runs synchronously on the UI thread. A return
                    // inside the lambda only leaves the lambda, so the outcome is carried out in
                    // a flag.
                    _CtrlHost.Child.Dispatcher.Invoke(new Action(() =>
                    {
                        containerHost = _CtrlHost != null && _CtrlHost.Child != null
                                      ? _CtrlHost.Child as ContainerHost : null;
                        ParameterizeView control = containerHost.ContentView as ParameterizeView;

                        if (control != null && control.ViewModel != null && control.ViewModel.SelectedPopupLanucher != null &&
                            control.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                        {
                            _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK,
                                                                    MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Second,
                                                                    false);
                            methodInProgress = true;
                            return;
                        }
                    }));
                    if (methodInProgress)
                    {
                        return returnValue;
                    }
                }
            }
            // The helper decides the release and gets the container found above, or null when no
            // UI exists.
            if (_ActiveXHelper != null)
            {
                returnValue = _ActiveXHelper.PrepareToRelease(containerHost);
            }
            // Logs the outcome of every release attempt that reaches this point, once Init has created
            // the logger.
            if (_Log != null)
                _Log.LeaveBlockMessage("DTMHFVMActiveXControl::PrepareToRelease" + returnValue.ToString());
            return returnValue;
        }
        #endregion
        /// <summary>
        /// Parameterless delegate that matches InvokeMethod for the BeginInvoke in Init.
        /// </summary>
        public delegate void InvokeDelegate();

        #region MethodInvocation

        /// <summary>
        /// Creates the UI container and hosts it in the panel
        /// </summary>
        public void InvokeMethod()
        {
            // Runs on the panel's thread after a successful Init, and depends on the logger and
            // application object that Init created.
            _Log.Debug("DTMHFVMActiveXControl :: Invoking the UI Container called");
            ContainerHost hostControl = new ContainerHost(_DPIUIApplication, _Log);
            // The factory receives the new host as its resource element before the host is
            // initialized.
            DtmDeviceControlFactory factory = _DPIUIApplication.Device.ControlFactory as DtmDeviceControlFactory;      
            if ((factory != null))
            {
                factory.ResourceElement = hostControl;
            }        
            // The host builds its content for the function the application was opened with, for
            // example the online function checked in OnOnlineStateChanged.
            hostControl.Initialize(_DPIUIApplication.FunctionID);
            // The WPF container is wrapped in an element host, and setting _CtrlHost here is what
            // enables the UI paths of the callbacks.
            _CtrlHost = new SOLRELIOElementHost { Child = hostControl };
            _CtrlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            panelContainer.Controls.Add(_CtrlHost);
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Dispose function 
        /// </summary>
        public new void Dispose()
        {
            // Hides Control.Dispose. The full cleanup runs once, and the finalizer is suppressed
            // so the destructor does not run again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Dispose function
        /// </summary>
        /// <param name="disposable">disposable</param>
        protected override void Dispose(bool disposable)
        {
            // On the finalizer thread the destructor already disposes the base; managed cleanup
            // runs only on an explicit dispose.
            if (!disposable)
            {
                return;
            }

            // Off the UI thread, cleanup is only queued with BeginInvoke. It then runs after the
            // application object and helper below have already been disposed.
            if ((_CtrlHost != null) && (_CtrlHost.Child != null))
            {
                if (_CtrlHost.Child.Dispatcher.CheckAccess())
                {
                    CleanUpActiveXControl();   
				
                }
                else
                {
                    // Created new delegate to invoke dispatcher of UI thread
                    _CtrlHost.Child.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                           new Action(() =>
                                                           {
                                                               CleanUpActiveXControl();

                                                           }));
                }
            }

            // Each object is set to null after disposal, so a second Dispose call skips it.
            if (_DPIUIApplication != null)
            {
                _DPIUIApplication.Dispose();
                _DPIUIApplication = null;
            }

            if (_ActiveXHelper != null)
            {
                _ActiveXHelper.Dispose();
                _ActiveXHelper = null;
            }
            base.Dispose(disposable);
            // Forces a garbage collection after every explicit dispose.
            GC.Collect();
        }

        /// <summary>
        /// To dispose off _CtrlHost
        /// </summary>
        private void CleanUpActiveXControl() 
        {

            // The null check and the reset of _CtrlHost at the end make a second cleanup do
            // nothing.
            if (_CtrlHost != null)
            {
                _CtrlHost.Dispose();
                _CtrlHost.Parent = null;
                panelContainer.Controls.Remove(_CtrlHost);
                // The panel is disposed and cleared together with the host, along with the
                // designer components.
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

        #region Private Methods

        /// <summary>
        /// This is the InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.panelContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            //
            // panelContainer
            //
            this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContainer.Location = new System.Drawing.Point(0, 0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(150, 150);
            this.panelContainer.TabIndex = 0;
            //
            // Add the panel to the Activex
            //
            this.Controls.Add(this.panelContainer);
            //
            // DTMHFVMActiveXControl
            // 
            this.Name = "DTMHFVMActiveXControl";
            this.ResumeLayout(false);
        }
        #endregion

    }
}

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.DTMOrion;
using SOLRELIO.Network;
using SOLRELIO.Util;
using Jigfdt.Fdt100;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

namespace SOLRELIO.DTMOrionGDM
{
    /// <summary>
    /// This class is responsible to communicate between .NET and JIGI2.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("A606DCE2-9FC9-4E7E-8A0F-79F0226BF655")]
    [System.Runtime.InteropServices.ProgId("SOLRELIO.DTMOrionGDM.DTMGDMActiveXControl")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class DTMGDMActiveXControl : UserControl, IDTMGDMActiveXControl, IDtmActiveXControl
    {
        #region EventHandler
        /// <summary>
        /// Delegate used to invoke a method on the UI thread
        /// </summary>
        public delegate void InvokeDelegate();
        #endregion
        #region DataMembers
        /// <summary>
        /// IContainer Object
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Panel Object
        /// </summary>
        private System.Windows.Forms.Panel panelContainer;

        /// <summary>
        /// Element Host Object
        /// </summary>
        private SOLRELIOElementHost _CtrlHost = null;

        /// <summary>
        /// Gets the SOLRELIO UI Application
        /// </summary>
        protected SOLRELIO.DTM.IDTMUIApplication _DPIUIApplication;

        /// <summary>
        /// Gets the ActiveX Helper
        /// </summary>
        private DTMActiveXHelper _ActiveXHelper;

        /// <summary>
        ///  Logger Instance
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log;

        /// <summary>
        /// Gets the absolute path of the running system.
        /// </summary>
        protected string _AbsolutePath = string.Empty;
        #endregion

        #region Methods
        ///
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        ///
        private void InitializeComponent()
        {
            this.panelContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContainer.Location = new System.Drawing.Point(0, 0);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(150, 150);
            this.panelContainer.TabIndex = 0;
            // 
            // DTMGDMActiveXControl
            // 
            this.Controls.Add(this.panelContainer);
            this.Name = "DTMGDMActiveXControl";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DTMGDMActiveXControl"/> class.
        /// </summary>
        public DTMGDMActiveXControl()
            : base()
        {
            // InitializeComponent must run first because it creates panelContainer, which Init
            // uses later to marshal InvokeMethod.
            InitializeComponent();
            this.Height = 600;
            this.Width = 750;
            // CodeBase is a URI. After GetDirectoryName it begins with "file:\", which is stripped
            // to leave a plain directory path for GetPackageAssemblyInfo.
            this._AbsolutePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (this._AbsolutePath.Contains("file:\\"))
            {
                this._AbsolutePath = this._AbsolutePath.Replace("file:\\", string.Empty);
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DTMGDMActiveXControl"/> class.
        /// </summary>
        ~DTMGDMActiveXControl()
        {
            // The finalizer passes false so managed members are not touched during finalization.
            base.Dispose(false);
        }
        /// <summary>
        /// Notifies the state of the communication changed.
        /// </summary>
        /// <param name="state">passing the True/False for Online/offline</param>
        public void OnOnlineStateChanged(bool state)
        {
            // Online state is forwarded only when the UI was opened with FunctionID 1231. For any
            // other function the call does nothing, and the device status is left unchanged.
            if (_DPIUIApplication != null && _DPIUIApplication.FunctionID == DeviceDTMBase.OnlineFunctionId)
            {
                if (_CtrlHost != null && _CtrlHost.Child != null)
                {
                    var container = _CtrlHost.Child as ContainerHost;

                    if (container != null)
                    {
                        // Since the class instance is created in the frame application, while the data access works within the DTM process,
                        // we need to explicitely call OnOnlineStateChanged() to notify Device Connectivity changed.
                        container.OnOnlineStateChanged(state);
                    }
                }
                _DPIUIApplication.Device.DeviceCommunicationStatus = (state == true ? CommunicationStatus.Online : CommunicationStatus.Offline);
            }
        }

        /// <summary>
        /// Notifies FDT's that the UI Language needs to be Changed.
        /// </summary>
        /// <param name="languageID">Language ID</param>
        public void OnLanguageChanged(int languageID)
        {
            if (_DPIUIApplication != null)
            {
                _DPIUIApplication.OnLanguageChanged(languageID);
            }
            else if (_Log != null)
            {
                _Log.Error("DTMGDMActiveXControl::OnLanguageChanged: DPIUIApplication pointer is NULL.");
            }
        }

        /// <summary>
        /// Refreshes the control while the data has been uploaded from the device,
        /// once user click the application apply button.
        /// </summary>
        public void OnUploadFinished()
        {
            // Returns silently until InvokeMethod has created the host and the application has
            // built a device.
            if (_CtrlHost == null || _CtrlHost.Child == null || _DPIUIApplication == null || _DPIUIApplication.Device == null)
            {
                return;
            }
            // The WPF child must be touched on its own dispatcher thread. Both branches do the
            // same work, but the second one marshals the view refresh with a blocking Invoke.
            if (this._CtrlHost.Child.Dispatcher.CheckAccess())
            {
                _DPIUIApplication.Device.RefreshControl();
                // The host is checked again because RefreshControl may have led to the host being
                // cleared.
                if (_CtrlHost == null || _CtrlHost.Child == null)
                {
                    _Log.Error("DTMGDMActiveXControl:: OnUploadFinished : Element Host is null");
                    return;
                }
                var container = _CtrlHost.Child as ContainerHost;
                if (container == null)
                {
                    _Log.Error("DTMGDMActiveXControl:: OnUploadFinished : Container Host is null");
                    return;
                }
                var pView = container.ContentView as SOLRELIO.Controls.ParameterizeView;
                if (pView == null)
                {
                    _Log.Error("DTMGDMActiveXControl:: OnUploadFinished : Parameterize View is null");
                    return;
                }
                pView.RefreshActiveWidget();
            }
            else
            {
                // RefreshControl runs on the calling thread in both branches. Only the view
                // refresh is marshalled.
                _DPIUIApplication.Device.RefreshControl();
                this._CtrlHost.Child.Dispatcher.Invoke((Action)(() =>
                {
                    // Inside the marshalled call the host may already be gone, for example after
                    // cleanup was posted to the dispatcher by Dispose.
                    if (_CtrlHost == null || _CtrlHost.Child == null)
                    {
                        _Log.Error("DTMGDMActiveXControl:: OnUploadFinished : Element Host is null");
                        return;
                    }
                    var container = _CtrlHost.Child as ContainerHost;
                    if (container == null)
                    {
                        _Log.Error("DTMGDMActiveXControl:: OnUploadFinished : Container Host is null");
                        return;
                    }
                    var pView = container.ContentView as SOLRELIO.Controls.ParameterizeView;
                    if (pView == null)
                    {
                        _Log.Error("DTMGDMActiveXControl:: OnUploadFinished : Parameterize View is null");
                        return;
                    }
                    pView.RefreshActiveWidget();
                }));
            }
        }

        /// <summary>
        /// Initializes the ActiveX component of FDT Dtm framework
        /// </summary>
        /// <param name="invokeId">Invoke Id</param>
        /// <param name="functionCall">Application Type</param>
        /// <param name="dtm">FDT Dtm Object</param>
        /// <returns>True/False</returns>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            bool retVal = false;
            // Any DTM that does not implement IGDMDeviceDtm is refused, and Init returns false
            // without creating any state.
            if (dtm == null || !(dtm is IGDMDeviceDtm))
            {
                return retVal;
            }

            IGDMDeviceDtm dtmBo = dtm as IGDMDeviceDtm;

            // From here on the logger writes through the frame's DTM object. Methods that log
            // before Init succeeds would find _Log null.
            _Log = new DTMGDMLogger(dtmBo);

            SOLRELIO.Core.AssemblyPackageInformation assemblyPackageInfo = this.GetPackageAssemblyInfo();

            _DPIUIApplication = new DTMGDMUIApplication(dtmBo, _Log, invokeId, assemblyPackageInfo);

            _ActiveXHelper = new DTMActiveXHelper(invokeId, _DPIUIApplication, _Log);
            retVal = _ActiveXHelper.Init(functionCall, this);

            if (retVal)
            {
                _Log.Debug("DTMGDMActiveXControl::Init:ActiveXHelper : Init is sucessful");
                // The UI is built by posting InvokeMethod through BeginInvoke, so it is created
                // after Init has returned to the frame.
                panelContainer.BeginInvoke(new InvokeDelegate(InvokeMethod));
            }

            return retVal;
        }

        /// <summary>
        /// ReleaseACXCtrl, called by FDT App Frame before releasing a DTM-ActiveX-Control pair.
        /// Release COM object, after finished, return true
        /// </summary>
        /// <returns>A boolean indifying whether its ready or not</returns>
        public bool PrepareToRelease()
        {
            bool retVal = false;
            ContainerHost view = null;
            bool methodInProgress = false;
            // If a method overlay is still running, the user is told and release is refused by
            // returning false.
            if (_CtrlHost != null && _CtrlHost.Child != null && _CtrlHost.Child.Dispatcher.CheckAccess())
            {
                view = _CtrlHost != null && _CtrlHost.Child != null ? _CtrlHost.Child as ContainerHost : null;
                // view is cast with as and may be null if the child is not a ContainerHost, which
                // would throw here.
                var pView = view.ContentView as SOLRELIO.Controls.ParameterizeView;
                if (pView != null && pView.ViewModel != null && pView.ViewModel.SelectedPopupLanucher != null && pView.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                {
                    _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.NO_BUTTON, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.DEFAULT_BUTTON3, false);
                    return retVal;
                }
            }
            else if (_CtrlHost != null && _CtrlHost.Child != null)
            {
                // Off the UI thread the check runs synchronously through Invoke; a running method
                // is carried out in a flag, so release is refused here too.
                this._CtrlHost.Child.Dispatcher.Invoke((Action)(() =>
                {
                    view = _CtrlHost != null && _CtrlHost.Child != null ? _CtrlHost.Child as ContainerHost : null;
                    var pView = view.ContentView as SOLRELIO.Controls.ParameterizeView;
                    if (pView != null && pView.ViewModel != null && pView.ViewModel.SelectedPopupLanucher != null && pView.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                    {
                        _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.NO_BUTTON, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.DEFAULT_BUTTON3, false);
                        methodInProgress = true;
                    }
                }));
                if (methodInProgress)
                {
                    return retVal;
                }
            }

            if (_ActiveXHelper != null)
            {
                // With no helper, which happens when Init failed, release reports false.
                retVal = _ActiveXHelper.PrepareToRelease(view);
            }
           // The result is appended directly to the text, for example
           // "DTMGDMActiveXControl::PrepareToReleaseTrue".
           if (_Log != null)
               _Log.LeaveBlockMessage(string.Concat("DTMGDMActiveXControl::PrepareToRelease" + retVal));
            return retVal;
        }

        /// <summary>
        /// Facilitates binding of specified assembly DLL in memory files to the
        /// FDT managed the _abosolutePath.
        /// </summary>
        /// <returns>AssemblyPackageInformation</returns>
        private SOLRELIO.Core.AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // The package name, version and public key token identify the package assembly, which
            // is loaded from this control's own directory.
            return new SOLRELIO.Core.AssemblyPackageInformation("SOLRELIO.OrionGDMPackage", "2.0.0.0", "3d18cfee182f312c", _AbsolutePath);
        }

        /// <summary>
        /// Invokes the method on the end of UI load
        /// </summary>
        public void InvokeMethod()
        {
            _Log.Debug("DTMGDMActiveXControl :: Invoking the UI Container called");
            // Runs on the UI thread after Init, and assumes _DPIUIApplication.Device has been
            // built by then.
            ContainerHost contentHost = new ContainerHost(this._DPIUIApplication, this._Log);
            DtmDeviceControlFactory dtmDeviceControlFactory = this._DPIUIApplication.Device.ControlFactory as DtmDeviceControlFactory;
            if (dtmDeviceControlFactory != null)
            {
                // The control factory needs the container as its resource element before
                // Initialize creates widgets.
                dtmDeviceControlFactory.ResourceElement = contentHost;
            }
            contentHost.Initialize(_DPIUIApplication.FunctionID);
            // The WPF container is wrapped in an element host so it can sit inside the Windows
            // Forms panel.
            _CtrlHost = new SOLRELIOElementHost() { Child = contentHost };
            _CtrlHost.Dock = DockStyle.Fill;
            panelContainer.Controls.Add(_CtrlHost);
        }

        /// <summary>
        /// Releases the objects
        /// </summary>
        public void Dispose()
        {
            // This public Dispose hides the inherited one, so callers holding only a Component
            // reference do not reach this method.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the object with the disposable flag
        /// </summary>
        /// <param name="disposable">Disable Flag</param>
        protected override void Dispose(bool disposable)
        {
            // On the finalizer thread the destructor already disposes the base; managed cleanup
            // runs only on an explicit dispose.
            if (!disposable)
            {
                return;
            }

            // When called from another thread, cleanup is only posted to the dispatcher. The
            // application and helper below are then disposed before the UI has been torn down.
            if (_CtrlHost != null && _CtrlHost.Child != null)
            {
                if (_CtrlHost.Child.Dispatcher.CheckAccess())
                {
                    CleanUpActiveXControl();
                }
                else
                {
                    _CtrlHost.Child.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        // Do your UI thread work here
                        CleanUpActiveXControl();
                        return;
                    }));
                }
            }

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

            // The base dispose runs last so child controls are still reachable during cleanup. The
            // forced collection is there to release COM and WPF references promptly.
            base.Dispose(disposable);
            GC.Collect();
        }

        /// <summary>
        /// Must run on the host's dispatcher thread. It is idempotent because _CtrlHost is cleared
        /// at the end.
        /// </summary>
        private void CleanUpActiveXControl()
        {
            if (_CtrlHost != null)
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

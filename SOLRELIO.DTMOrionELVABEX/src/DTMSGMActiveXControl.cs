/*
 * Hosts a WPF container view for a device DTM function inside a COM-visible WinForms user control.
 * Init accepts only an ISGMDeviceDtm and builds a logger, a UI application and a helper from it.
 * If the helper starts, Init posts InvokeMethod to the panel's message queue, and InvokeMethod
 * builds the ContainerHost, wraps it in an element host and adds it to the panel. Online-state,
 * language and upload notifications go through the UI application and the hosted container, and
 * are marshalled onto the view's WPF dispatcher when the caller is on another thread.
 * PrepareToRelease refuses while a method overlay is open, and Dispose tears down the view on its
 * dispatcher thread before releasing the UI application and helper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using Jigfdt.Fdt100;
using System.Windows;
using System.IO; 

namespace SOLRELIO.DTMOrionELVABEX
{  
    /// <summary>
    /// Registered under a fixed class GUID and ProgId with no generated class interface, so COM
    /// clients reach the control only through the interfaces it implements.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("58022579-BC7A-4CFB-9408-748F58D5E754"),
    System.Runtime.InteropServices.ProgId("SOLRELIO.DTMOrionELVABEX.DTMSGMActiveXControl"),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class DTMSGMActiveXControl : System.Windows.Forms.UserControl, IDTMSGMActiveXControl
    {
        #region Members

        /// <summary>
        /// Wraps the WPF ContainerHost; it is null until InvokeMethod runs and again after
        /// CleanUpActiveXControl, which is why every user checks both it and its Child.
        /// </summary>
        private SOLRELIO.Controls.SOLRELIOElementHost _CtrlHost = null;
        /// <summary>
        /// Created in Init; it runs the function-call initialization and the release check.
        /// </summary>
        private SOLRELIO.Controls.DTMActiveXHelper _ActiveXHelper = null;
        /// <summary>
        /// Created in Init and disposed and nulled in Dispose, so it is null before Init and after
        /// Dispose.
        /// </summary>
        protected IDTMUIApplication m_OrionUIApplication = null;
        protected SOLRELIO.Util.ILogger Logger = null;
        /// <summary>
        /// Directory of this assembly, passed on to the UI application through the package
        /// information.
        /// </summary>
        protected string _AbsolutePath = string.Empty;

        #endregion

        #region Constructor & Destructor

        public DTMSGMActiveXControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            this.Height = 600;
            this.Width = 750;
            // CodeBase is a file URI, so the directory can come back prefixed; for example
            // "file:\C:\Dtm" has "file:\" stripped and becomes "C:\Dtm".
            _AbsolutePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (_AbsolutePath.Contains(@"file:\"))
            {
                _AbsolutePath = _AbsolutePath.Replace(@"file:\", String.Empty);
            }
        }
        /// <summary>
        /// The finalizer calls the base Dispose(false) directly, so the override's managed cleanup
        /// is skipped on this path.
        /// </summary>
        ~DTMSGMActiveXControl()
        {
            base.Dispose(false);
        }

        #endregion

        #region IOrionActiveXControl Members

        public void OnOnlineStateChanged(bool state)
        {
            // Only acts when Init has created the UI application and it was opened for the online
            // function; every other call is ignored.
            if (this.m_OrionUIApplication == null || m_OrionUIApplication.FunctionID != DeviceDTMBase.OnlineFunctionId)
                return;
                if (this._CtrlHost != null)
                {
                    SOLRELIO.Controls.ContainerHost containerHost = this._CtrlHost.Child as SOLRELIO.Controls.ContainerHost;
                    if (containerHost != null)
                    {
                        containerHost.OnOnlineStateChanged(state);
                    }
                }
                // The device status is updated even when no container is hosted yet.
                this.m_OrionUIApplication.Device.DeviceCommunicationStatus = state ? SOLRELIO.Common.CommunicationStatus.Online : SOLRELIO.Common.CommunicationStatus.Offline;
        }

        public void OnLanguageChanged(int languageID)
        {

            // Before Init there is no UI application to pass the language to, so the change is
            // only logged, and only if a logger exists.
            if(m_OrionUIApplication != null)
                m_OrionUIApplication.OnLanguageChanged(languageID);
            else if (Logger != null)
                Logger.Error("DTMSGMActiveXControl::OnLanguageChanged: DPIUIApplication pointer is NULL.");

        }

        
        public void OnUploadFinished()
        {
            // Nothing happens before Init has built the UI application or before InvokeMethod has
            // built the host.
            if (this._CtrlHost == null || this._CtrlHost.Child == null || m_OrionUIApplication == null || m_OrionUIApplication.Device == null)
                return;
            // CheckAccess is true when the caller already runs on the thread that owns the hosted
            // WPF view, so the view can be touched directly.
            if (this._CtrlHost.Child.Dispatcher.CheckAccess())
            {
                // The device control is refreshed first, then the active widget of the
                // parameterize view.
                m_OrionUIApplication.Device.RefreshControl();
                if (this._CtrlHost == null || this._CtrlHost.Child == null)
                {
                    this.Logger.Error("DTMSGMActiveXControl:: OnUploadFinished : Element Host is null");
                    return;
                }

                SOLRELIO.Controls.ContainerHost containerHost = this._CtrlHost.Child as SOLRELIO.Controls.ContainerHost;
                if (containerHost == null)
                {
                    this.Logger.Error("DTMSGMActiveXControl:: OnUploadFinished : Container Host is null");
                    return;
                }

                // Only a parameterize view has its active widget refreshed; any other content view
                // is logged as an error and the method stops.
                SOLRELIO.Controls.ParameterizeView parameterView = containerHost.ContentView as SOLRELIO.Controls.ParameterizeView;
                if (parameterView == null)
                {
                    this.Logger.Error("DTMSGMActiveXControl:: OnUploadFinished : Parameterize View is null");
                    return;
                }
                parameterView.RefreshActiveWidget();
            }
            else
            {
                // Off the view's thread, RefreshControl runs on the calling thread, and only the
                // view lookups and the widget refresh go through a synchronous Invoke, which
                // blocks until they finish.
                m_OrionUIApplication.Device.RefreshControl();

                this._CtrlHost.Child.Dispatcher.Invoke(() =>
                {
                    if (this._CtrlHost == null || this._CtrlHost.Child == null)
                    {
                        this.Logger.Error("DTMSGMActiveXControl:: OnUploadFinished : Element Host is null");
                        return;
                    }

                    SOLRELIO.Controls.ContainerHost containerHost = this._CtrlHost.Child as SOLRELIO.Controls.ContainerHost;
                    if (containerHost == null)
                    {
                        this.Logger.Error("DTMSGMActiveXControl:: OnUploadFinished : Container Host is null");
                        return;
                    }

                    SOLRELIO.Controls.ParameterizeView parameterView = containerHost.ContentView as SOLRELIO.Controls.ParameterizeView;
                    if (parameterView == null)
                    {
                        this.Logger.Error("DTMSGMActiveXControl:: OnUploadFinished : Parameterize View is null");
                        return;
                    }
                    parameterView.RefreshActiveWidget();
                }
                );
            }
        }

        #endregion
        /// <summary>
        /// Initialize ActiveX Control
        /// </summary>
        /// <returns></returns>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            // A null DTM or one that does not implement ISGMDeviceDtm returns false with no
            // logger, UI application or helper created.
            if (dtm == null || !(dtm is ISGMDeviceDtm))
                return false;

            ISGMDeviceDtm deviceDtm = dtm as ISGMDeviceDtm;

            //create logger
            Logger = new DTMSGMLogger(deviceDtm);

            AssemblyPackageInformation assemblyInfo = GetPackageAssemblyInfo();
            //create ui application
            m_OrionUIApplication = new DTMSGMUIApplication(deviceDtm, Logger, invokeId, assemblyInfo);

            //create helper function
            _ActiveXHelper = new SOLRELIO.Controls.DTMActiveXHelper(invokeId, m_OrionUIApplication, Logger);

            //init helper
            bool bRet = _ActiveXHelper.Init(functionCall, this);

            // The view is built only when the helper initialized successfully.
            if (bRet)
            {
                //launch control
                Logger.Debug("DTMSGMActiveXControl::Init:ActiveXHelper : Init is sucessful");
                // BeginInvoke only queues InvokeMethod on the panel's message loop, so a true
                // result from Init does not mean the view exists yet.
                panelContainer.BeginInvoke(new InvokeDelegate(this.InvokeMethod));
            }
            return bRet;
        }

        /// <summary>
        /// The container calls this method to make the DTM ActiveX control to prepare
        /// to release.
        /// </summary>
        /// <returns></returns>
        public bool PrepareToRelease()
        {
            // Stays false on the early exits below, which tells the container that the release is
            // refused.
            bool rValue = false;
            // Set inside the dispatcher lambda, because a return there only leaves the lambda and
            // not this method.
            bool methodInProgress = false;

            SOLRELIO.Controls.ContainerHost containerHost= null;
            if (this._CtrlHost != null && this._CtrlHost.Child != null && this._CtrlHost.Child.Dispatcher.CheckAccess())
            {


                containerHost = this._CtrlHost != null && this._CtrlHost.Child != null ? this._CtrlHost.Child as SOLRELIO.Controls.ContainerHost : null;
                SOLRELIO.Controls.ParameterizeView parameterView = containerHost.ContentView as SOLRELIO.Controls.ParameterizeView;
                // A MethodOverlayWidget as the selected popup launcher means a device method is
                // running: the user gets the method-progress message and the release is refused.
                if (parameterView != null && parameterView.ViewModel != null && parameterView.ViewModel.SelectedPopupLanucher != null && parameterView.ViewModel.SelectedPopupLanucher is SOLRELIO.Controls.MethodOverlayWidget)
                {
                    this.m_OrionUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIO.Common.SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Information, SOLRELIO.Common.SOLRELIOMessageBoxDefaultButton.Button3, false);
                    return rValue;
                }
            }
            else if (this._CtrlHost != null && this._CtrlHost.Child != null)
            {
                // Invoke is synchronous, so containerHost and methodInProgress are already set
                // when the check below runs.
                this._CtrlHost.Child.Dispatcher.Invoke(()=>
                    {
                        containerHost = this._CtrlHost != null && this._CtrlHost.Child != null ? this._CtrlHost.Child as SOLRELIO.Controls.ContainerHost : null;
                        SOLRELIO.Controls.ParameterizeView parameterView = containerHost.ContentView as SOLRELIO.Controls.ParameterizeView;
                        if (parameterView != null && parameterView.ViewModel != null && parameterView.ViewModel.SelectedPopupLanucher != null && parameterView.ViewModel.SelectedPopupLanucher is SOLRELIO.Controls.MethodOverlayWidget)
                        {
                            this.m_OrionUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIO.Common.SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Information, SOLRELIO.Common.SOLRELIOMessageBoxDefaultButton.Button3, false);
                            methodInProgress = true;
                            return;
                        }
                    });
                if (methodInProgress)
                    return rValue;
            }

            if (_ActiveXHelper != null)
            {
                // containerHost stays null when no view was hosted, and is handed to the helper
                // either way.
                rValue = _ActiveXHelper.PrepareToRelease(containerHost);
            }
            if (Logger != null)
                Logger.LeaveBlockMessage("DTMSGMActiveXControl::PrepareToRelease" + rValue.ToString());
            return rValue;
        }

        private AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            // Package name, version, public key token and the assembly directory found in the
            // constructor.
            return new AssemblyPackageInformation("SOLRELIO.OrionELVABEXPackage", "2.0.0.0", "3d18cfee182f312c", _AbsolutePath);
        }

        /// <summary>
        /// Signature used to post InvokeMethod through BeginInvoke in Init.
        /// </summary>
        public delegate void InvokeDelegate();
        /// <summary>
        /// Setups the solrelio ui container view for the instance
        /// </summary>
        public void InvokeMethod()
        {
            Logger.Debug("DTMSGMActiveXControl :: Invoking the UI Container called");
            SOLRELIO.Controls.ContainerHost _CtrlContainer = new SOLRELIO.Controls.ContainerHost(this.m_OrionUIApplication, Logger);
            // When the device's control factory is a DtmDeviceControlFactory, it gets the new
            // container as its resource element before the container is initialized.
            SOLRELIO.Controls.DtmDeviceControlFactory dtmDeviceControlFactory = this.m_OrionUIApplication.Device.ControlFactory as SOLRELIO.Controls.DtmDeviceControlFactory;
            if (dtmDeviceControlFactory != null)
                dtmDeviceControlFactory.ResourceElement = _CtrlContainer;

            // Initialized with the UI application's function id, the same id OnOnlineStateChanged
            // compares with the online function id.
            _CtrlContainer.Initialize(this.m_OrionUIApplication.FunctionID);
            // The WPF container is wrapped in an element host that fills the panel.
            this._CtrlHost = new SOLRELIO.Controls.SOLRELIOElementHost { Child = _CtrlContainer };
            _CtrlHost.Dock = DockStyle.Fill;
            this.panelContainer.Controls.Add(_CtrlHost);
        }

        #region IDisposable

        /// <summary>
        /// Hides the base public Dispose so that explicit disposal runs the override below and
        /// leaves the finalizer unqueued.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        protected override void Dispose(bool disposable)
        {
            // On the finalizer thread the destructor already disposes the base; managed cleanup
            // runs only on an explicit dispose.
            if (!disposable)
            {
                return;
            }

            // The hosted view must be torn down on its dispatcher thread; from any other thread
            // the cleanup is only queued, so it can run after this method has already disposed the
            // UI application and the base control.
            if (this._CtrlHost != null && this._CtrlHost.Child != null)
            {
                if (this._CtrlHost.Child.Dispatcher.CheckAccess())
                {
                    CleanUpActiveXControl();
                }
                else
                {
                    this._CtrlHost.Child.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(()=> {CleanUpActiveXControl(); }
                    ));
                }
            }
            // The UI application and helper are disposed and nulled, so later notifications see
            // null and return early.
            if (this.m_OrionUIApplication != null)
            {
                m_OrionUIApplication.Dispose();
                m_OrionUIApplication = null;
            }
            if (this._ActiveXHelper != null)
            {
                _ActiveXHelper.Dispose();
                _ActiveXHelper = null;
            }
            base.Dispose(disposable);
            GC.Collect();   
        }

        /// <summary>
        /// Disposes and detaches the element host, removes it from the panel, disposes the panel
        /// and any designer components, then nulls the panel and host; a second call finds the host
        /// null and does nothing.
        /// </summary>
        private void CleanUpActiveXControl()
        {
            if (this._CtrlHost != null)
            {
                this._CtrlHost.Dispose();
                this._CtrlHost.Parent = null;
                this.panelContainer.Controls.Remove(this._CtrlHost);
                this.panelContainer.Dispose();
                if (this.components != null)
                {
                    this.components.Dispose();         
                }
                this.panelContainer = null;      
                this._CtrlHost = null;
            }

        }
        #endregion

        /// <summary>
        /// Designer layout: a single fill-docked panel that later receives the element host from
        /// InvokeMethod.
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
            // DTMSGMActiveXControl
            // 
            this.Controls.Add(this.panelContainer);
            this.Name = "DTMSGMActiveXControl";
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelContainer;
    }
}

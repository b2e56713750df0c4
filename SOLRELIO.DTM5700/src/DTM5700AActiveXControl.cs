namespace SOLRELIO.DTM5700
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.DTM;
    using SOLRELIO.HARTDTM;
    using SOLRELIO.Util;
    using Jigfdt.Fdt100;

    /// <summary>
    /// This class represents the HART 5700 ActiveX Control.
    /// </summary>
    [Guid("903424D2-5EE3-4866-B634-254A0C94E6CE"), ClassInterface(ClassInterfaceType.None), ProgId("SOLRELIO.DTM5700.DTM5700AActiveXControl")]
    [ComVisible(true)]
    public class DTM5700AActiveXControl : UserControl, IDTM5700ActiveXControl
    {
        /// <summary>
        /// Member variable to hold the ElementHost instance.
        /// </summary>
        private SOLRELIOElementHost _CtrlHost;

        /// <summary>
        /// Member variable to hold the DTM ActiveX control instance.
        /// </summary>
        private DTMActiveXHelper _ActiveXHelper;

        /// <summary>
        /// Member variable to hold the SOLRELIO UI Application instance.
        /// </summary>
        protected IDTMUIApplication _DPIUIApplication;

        /// <summary>
        /// Event handler to call an UI Thread even from non ui thread.
        /// </summary>
        public delegate void InvokeDelegate();

        /// <summary>
        /// Member variable used to store the absolute path of the ActiveX control.
        /// </summary>
        protected string _AbsolutePath = string.Empty;

        /// <summary>
        /// Member variable for logger
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// Container of the designer components.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Panel hosting the UI container.
        /// </summary>
        private System.Windows.Forms.Panel panelContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="DTM5700AActiveXControl"/> class.
        /// </summary>
        public DTM5700AActiveXControl()
        {          
            // Layout must run first: panelContainer is created here and used by Init and
            // InvokeMethod.
            InitializeComponent();

            this.Height = 600;
            this.Width = 750;

            _AbsolutePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (_AbsolutePath.Contains("file:\\"))
            {
                _AbsolutePath = _AbsolutePath.Replace("file:\\", string.Empty);
            }
        }

        /// <summary>
        /// Destructor of the ActiveX Class.
        /// </summary>
        ~DTM5700AActiveXControl()
        {
            // Only the base is disposed from the finalizer; the overridden Dispose touches managed
            // objects that may already be collected.
            base.Dispose(false);
        }
     
        /// <summary>
        /// Notifies that upload operation of parameter set to device is finished.
        /// </summary>
        public void OnUploadFinished()
        {
            // The refresh runs only after InvokeMethod has built the host and the UI application
            // exists.
            if (_CtrlHost == null || _CtrlHost.Child == null || _DPIUIApplication == null || _DPIUIApplication.Device == null)
            {
                return;
            }

            // WPF elements may only be touched on their dispatcher thread, so access is checked
            // and otherwise marshalled with Invoke.
            if (_CtrlHost.Child.Dispatcher.CheckAccess())
            {
                _DPIUIApplication.Device.RefreshControl();

                // Checked again because RefreshControl may have run code that released the host.
                if (_CtrlHost == null || _CtrlHost.Child == null)
                {
                    _Log.Error("DTM5700AActiveXControl:: OnUploadFinished : Element Host is null");
                    return;
                }
                
                ContainerHost containerHost = _CtrlHost.Child as ContainerHost;
                if (containerHost == null)
                {
                    _Log.Error("DTM5700AActiveXControl:: OnUploadFinished : Container Host is null");
                    return;
                }
                
                ParameterizeView customView = containerHost.ContentView as ParameterizeView;
                if (customView == null)
                {
                    _Log.Error("DTM5700AActiveXControl:: OnUploadFinished : Parameterize View is null");
                    return;
                }

                customView.RefreshActiveWidget();                              
            }
            else
            {
                // RefreshControl is called on the caller's thread; only the view refresh is
                // marshalled.
                _DPIUIApplication.Device.RefreshControl();
                // Invoke is synchronous, so this method returns only after the widget refresh has
                // finished.
                _CtrlHost.Child.Dispatcher.Invoke(
                    new Action(
                        () =>
                    {
                        if (_CtrlHost == null || _CtrlHost.Child == null)
                        {
                            _Log.Error("DTM5700AActiveXControl:: OnUploadFinished : Element Host is null");
                            return;
                        }

                        ContainerHost containerHost = _CtrlHost.Child as ContainerHost;
                        if (containerHost == null)
                        {
                            _Log.Error("DTM5700AActiveXControl:: OnUploadFinished : Container Host is null");
                            return;
                        }
                        
                        ParameterizeView customView = containerHost.ContentView as ParameterizeView;
                        if (customView == null)
                        {
                            _Log.Error("DTM5700AActiveXControl:: OnUploadFinished : Parameterize View is null");
                            return;
                        }

                        customView.RefreshActiveWidget();
                    }));
            }
        }

        /// <summary>
        /// Notifies the State When Connection State is changed.
        /// </summary>
        /// <param name="state">Connection State</param>
        public void OnOnlineStateChanged(bool state)
        {
            // Only controls opened with function ID 1231 react to connection changes.
            if (_DPIUIApplication == null || _DPIUIApplication.FunctionID != DeviceDTMBase.OnlineFunctionId)
            {
                return;
            }
            
            if (_CtrlHost != null && _CtrlHost.Child != null)
            {
                ContainerHost container = _CtrlHost.Child as ContainerHost;

                if (container != null)
                {
                    container.OnOnlineStateChanged(state);
                }
            }

            // The device status is updated even when no container host exists yet.
            _DPIUIApplication.Device.DeviceCommunicationStatus = state ? 
                CommunicationStatus.Online : CommunicationStatus.Offline;
        }

        /// <summary>
        /// Notifies that user has changed the language of the DTM.
        /// </summary>
        /// <param name="languageID">ID of Language.</param>
        public void OnLanguageChanged(int languageID)            
        {
            if (_DPIUIApplication != null)
            {
                _DPIUIApplication.OnLanguageChanged(languageID);
            }
            else if (_Log != null)
            {
                _Log.Error("DTM5700AActiveXControl::OnLanguageChanged: DPIUIApplication pointer is NULL.");
            }
        }

        /// <summary>
        /// Initialize the control with identification string and other information.
        /// </summary>
        /// <param name="invokeId">Unique id to identify the instance.</param>
        /// <param name="functionCall">Name of the function that called this control.</param>
        /// <param name="dtm">Pointer to the DTM.</param>
        /// <returns>True if initialized successfully, else false.</returns>
        public bool Init(string invokeId, string functionCall, IDtm dtm)
        {
            ////Validate the dtm
            if (dtm == null || !(dtm is I5700DeviceDtm))
            {
                return false;
            }
            I5700DeviceDtm dtmBO = dtm as I5700DeviceDtm;
            // Logging is routed through the owning DTM instead of writing a separate file.
            _Log = new DTM5700Logger(dtmBO);
            AssemblyPackageInformation assemblyPackageInfo = GetPackageAssemblyInfo();
            _DPIUIApplication = new DTM5700UIApplication(dtmBO, _Log, invokeId, assemblyPackageInfo);
            _ActiveXHelper = new DTMActiveXHelper(invokeId, _DPIUIApplication, _Log);
            bool result = _ActiveXHelper.Init(functionCall, this);
            if (result)
            {
                _Log.Debug("DTM5700AActiveXControl::Init:ActiveXHelper : Init is sucessful");
                // The UI is built later on the control's thread through BeginInvoke, so Init
                // returns before the container exists.
                panelContainer.BeginInvoke(new InvokeDelegate(InvokeMethod));
            }

            return result;
        }

        /// <summary>
        /// Invoked when the control should prepare to be terminated.
        /// This method has to release the allocated COM interfaces and events.
        /// </summary>
        public bool PrepareToRelease()
        {
            bool releaseStatus = false;
            bool methodInProgress = false;
            ContainerHost containerHost= null;
            // Release is refused while a method overlay is open; the user is told and false tells
            // the frame to keep the control.
            if (_CtrlHost != null && _CtrlHost.Child != null && _CtrlHost.Child.Dispatcher.CheckAccess())
            {
                containerHost = _CtrlHost != null && _CtrlHost.Child != null ? _CtrlHost.Child as ContainerHost : null;
                ParameterizeView customView = containerHost.ContentView as ParameterizeView;
                if (customView != null && customView.ViewModel != null && customView.ViewModel.SelectedPopupLanucher != null && customView.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                {
                    SOLRELIOMessageBoxResults msgResult = _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1, false);
                    return releaseStatus;
                }               
            }
            else if (_CtrlHost != null && _CtrlHost.Child != null)
            {
                // Invoke runs synchronously, so methodInProgress is already set when it is checked
                // below.
                _CtrlHost.Child.Dispatcher.Invoke(
                   new Action(
                       () =>
                   {
                       containerHost = _CtrlHost != null && _CtrlHost.Child != null ? _CtrlHost.Child as ContainerHost : null;
                       ParameterizeView customView = containerHost.ContentView as ParameterizeView;
                       if (customView != null && customView.ViewModel != null && customView.ViewModel.SelectedPopupLanucher != null && customView.ViewModel.SelectedPopupLanucher is MethodOverlayWidget)
                       {
                           SOLRELIOMessageBoxResults msgResult = _DPIUIApplication.Device.ShowUserDialog("res_MethodProgress", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1, false);
                           methodInProgress = true;
                           return;
                       }
                   }));

                if (methodInProgress)
                {
                    return releaseStatus;
                }
            }

            if (_ActiveXHelper != null)
            {
                // containerHost is still null if the child has not been created yet; that null is
                // passed to the helper.
                releaseStatus = _ActiveXHelper.PrepareToRelease(containerHost);
            }

            if (_Log != null)
                _Log.LeaveBlockMessage("DTM5700ActiveXControl::PrepareToRelease" + releaseStatus.ToString());
            return releaseStatus;
        }

        /// <summary>
        /// Gets the Assembly Package Information of the SOLRELIO DTM
        /// </summary>
        /// <returns>AssemblyPackageInformation of the SOLRELIO DTM</returns>
        private AssemblyPackageInformation GetPackageAssemblyInfo()
        {
            return new AssemblyPackageInformation("SOLRELIO.DTM5700Package", "1.0.0.0", "bed4b168c8ac20be", _AbsolutePath);
        }

        /// <summary>
        /// Method called through SOLRELIO DTM Base through Invoker.BeginInvoke
        /// </summary>
        public void InvokeMethod()
        {
            // Runs on the control thread because Init queued it on panelContainer.
            _Log.Debug("DTM5700ActiveXControl :: Invoking the UI Container called");

            ContainerHost _ContainerHost = new ContainerHost(_DPIUIApplication, _Log);
            DtmDeviceControlFactory dtmDeviceControlFactory =  _DPIUIApplication.Device.ControlFactory as DtmDeviceControlFactory;
            if (dtmDeviceControlFactory != null)
            {
                // The factory resolves resources through the container, so it is set before the
                // container is initialized.
                dtmDeviceControlFactory.ResourceElement = _ContainerHost;
            }
            // The function ID chooses which screens the container shows.
            _ContainerHost.Initialize(_DPIUIApplication.FunctionID);
            _CtrlHost = new SOLRELIOElementHost() { Child = _ContainerHost };
            _CtrlHost.Dock = DockStyle.Fill;
            
            // Adding the host to the panel is what makes the WPF content visible inside the
            // ActiveX control.
            panelContainer.Controls.Add(_CtrlHost);
        }

        #region IDisposable Members

        /// <summary>
        /// Invoked when FDT Client is going to release this control.
        /// Dispose method used to release the resources.
        /// </summary>
        public void Dispose()
        {
            // Public Dispose for the frame; it finalizes the full cleanup and suppresses the
            // finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        /// <param name="disposable">if set to <c>true</c> [disposable].</param>
        protected override void Dispose(bool disposable)
        {
            // On the finalizer thread the destructor already disposes the base; managed cleanup
            // runs only on an explicit dispose.
            if (!disposable)
            {
                return;
            }

            if (_CtrlHost != null && _CtrlHost.Child != null)
            {
                if (_CtrlHost.Child.Dispatcher.CheckAccess())
                {
                    CleanUpActiveXControl();
                }
                else
                {
                    // Cleanup from another thread is queued, not waited on, so the code below may
                    // run before the host is cleaned up.
                    _CtrlHost.Child.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new Action(
                            () =>
                            {
                                CleanUpActiveXControl();
                            }));
                }
            }

            if (_DPIUIApplication != null)
            {
                // The UI application is disposed whether or not the host existed.
                _DPIUIApplication.Dispose();
                _DPIUIApplication = null;
            }

            if (_ActiveXHelper != null)
            {
                _ActiveXHelper.Dispose();
                _ActiveXHelper = null;
            }

            base.Dispose(disposable);

            // A forced collection releases COM and WPF objects promptly once the frame drops the
            // control.
            GC.Collect();
        }

        /// <summary>
        /// Method used to clean up all the ActiveX resources.
        /// </summary>
        private void CleanUpActiveXControl()
        {
            if (_CtrlHost != null)
            {                
                // Disposing the host first, then detaching it, comes before disposing the panel
                // that contains it.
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

        /// <summary>
        /// Creates and lays out the child controls.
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
            // DTM5700AActiveXControl
            // 
            this.Controls.Add(this.panelContainer);
            this.Name = "DTM5700AActiveXControl";
            this.ResumeLayout(false);
        }
    }
}

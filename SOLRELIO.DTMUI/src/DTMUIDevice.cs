using System.Runtime.CompilerServices;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The device the screens of a DTM work on, built by DTMUIApplication from the registry's UI
    /// device type. It reads and writes through its DTMDataSource (so through the DTM), asks the DTM
    /// whether features are enabled, and launches use cases: a use case is the widget of that name in
    /// the UI configuration, shown in the DTM's view or in a window of the DTM (UseCaseLaunch). The
    /// product devices check writes (ValidateBeforeWrite) and may show some popup types their own way.
    /// </summary>
    public class DTMUIDevice : ClientFDADevice
    {
        protected ILogger _Log;

        /// <summary>
        /// The UI application (also the base class's _Application).
        /// </summary>
        protected new IDTMUIApplication _Application;

        public DTMUIDevice(IDPIContainer container, IDataSource dataSource, ILogger logger)
            : base(container, dataSource, logger)
        {
            _Log = logger;
            Container = container;
            _Application = container.Resolve<IDTMUIApplication>();
            base._Application = _Application;
        }

        public DTMUIDevice(IDPIContainer container, IDataSource dataSource, NLog.Logger logger)
            : this(container, dataSource, new Logger(logger))
        {
        }

        public IDPIContainer Container { get; private set; }

        /// <summary>
        /// The DTM's view (ParameterizeView) while it is shown: use cases shown in the view go to it.
        /// </summary>
        public IWidgetLauncher ViewLauncher { get; set; }

        #region Writes and features

        /// <summary>
        /// Asked before each write of the device; false refuses the write.
        /// </summary>
        public virtual bool ValidateBeforeWrite()
        {
            return true;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            if (!ValidateBeforeWrite())
            {
                _Log.Error("DTMUIDevice::Write: the write was refused by ValidateBeforeWrite");
                resultCollection = new ItemResultCollection();
                diagnosticInfoCollection = new DiagnosticInfoCollection();
                foreach (ItemValue item in itemsToWrite)
                {
                    resultCollection.Add(new ItemResult(new Item(item.Name), StatusCode.Bad.Code));
                }
                return StatusCode.Bad;
            }
            return base.Write(context, itemsToWrite, out resultCollection, out diagnosticInfoCollection);
        }

        /// <summary>
        /// What the DTM has cached is read again from the device.
        /// </summary>
        public virtual bool ExpireCache()
        {
            return _Application != null && _Application.ExpireCache();
        }

        /// <summary>
        /// The DTM decides, for the function the user interface was opened for.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            return _Application != null ? _Application.IsFeatureEnabled(_Application.FunctionID, name) : base.IsFeatureEnabled(name);
        }

        public override bool IsFeatureSetMatch(string expressionString)
        {
            return _Application != null ? _Application.IsFeatureSetMatch(_Application.FunctionID, expressionString) : base.IsFeatureSetMatch(expressionString);
        }

        #endregion

        #region Use cases

        /// <summary>
        /// Shows the widget of that name where UseCaseLaunch puts it; false when there is no such
        /// widget.
        /// </summary>
        public override bool LaunchUseCase(string useCaseName, PopupType popupType)
        {
            _Log.EnterBlockMessage("Entering : DTMUIDevice::LaunchUseCase");
            if (string.IsNullOrEmpty(useCaseName))
            {
                _Log.Error("DTMUIDevice::LaunchUseCase: useCaseName attribute is Empty, Returning False");
                return false;
            }

            WidgetDefinition definition = DeviceConfiguration != null ? DeviceConfiguration.GetWidgetDefinition(useCaseName) : null;
            if (definition == null)
            {
                _Log.Error("DTMUIDevice::LaunchUseCase: the UI configuration has no widget " + useCaseName);
                return false;
            }

            bool privateDialogEnabled = _Application != null && _Application.IsPrivateDialogEnabled();
            UseCaseLaunchKind kind = UseCaseLaunch.GetLaunchKind(definition, popupType, privateDialogEnabled);
            string title = _ResourceProvider == null ? useCaseName : _ResourceProvider.GetString(string.IsNullOrEmpty(definition.Label) ? useCaseName : definition.Label);
            switch (kind)
            {
                case UseCaseLaunchKind.Method:
                    LaunchMethodWindow(useCaseName, title);
                    break;
                case UseCaseLaunchKind.Dialog:
                    LaunchWindow(useCaseName, title, true);
                    break;
                case UseCaseLaunchKind.Window:
                    LaunchWindow(useCaseName, title, false);
                    break;
                default:
                    _OnPrivateDialogAccessRistricted(useCaseName, popupType);
                    break;
            }
            _Log.LeaveBlockMessage("Leaving : DTMUIDevice::LaunchUseCase");
            return true;
        }

        // The windows are made in methods of their own (not inlined), so the WPF types are loaded
        // only when a window is opened.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LaunchMethodWindow(string useCaseName, string title)
        {
            using (MethodPopupWindow methodPopupWindow = new MethodPopupWindow(this))
            {
                methodPopupWindow.Title = title;
                methodPopupWindow.LaunchMethodWidget(useCaseName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LaunchWindow(string useCaseName, string title, bool modal)
        {
            DTMPopupWindow popupWindow = new DTMPopupWindow(this);
            popupWindow.Title = title;
            if (!modal)
            {
                popupWindow.LaunchModeless(useCaseName);
                return;
            }
            using (popupWindow)
            {
                popupWindow.Launch(useCaseName);
            }
        }

        /// <summary>
        /// A use case the DTM may not (or need not) open a window for is shown in its view.
        /// </summary>
        protected void _OnPrivateDialogAccessRistricted(string useCaseName, PopupType popupType)
        {
            if (ViewLauncher == null)
            {
                _Log.Error("DTMUIDevice::LaunchUseCase: no view to show " + useCaseName + " (" + popupType + ") in");
                return;
            }
            ViewLauncher.Launch(useCaseName);
        }

        #endregion
    }
}

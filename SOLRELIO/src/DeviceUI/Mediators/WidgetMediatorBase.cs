using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DeviceUI.Mediators
{
    /// <summary>
    /// Represents the Basic widget mediator base class. All the runtime logic must be derived from this class
    /// </summary>
    public class WidgetMediatorBase : IWidgetMediator, IDisposable
    {
        /// <summary>
        /// _Name Name of this mediator
        /// </summary>
        protected string _Name;

        /// <summary>
        /// Widget definition
        /// </summary>
        protected WidgetDefinition _WidgetDefinition;

        /// <summary>
        /// A datconfiguration value which holds the information of different widgets related
        ///  to this device.
        /// </summary>
        protected IWidgetController _DeviceWidget;

        /// <summary>
        /// IDPIContainer instance
        /// </summary>
        private IDPIContainer _Container;

        /// <summary>
        /// string provider for labels/ messages
        /// </summary>
        private IResourceProvider _StringProvider;        

        public IDPIContainer Container
        {
            get { return _Container; }
            set
            {
                _Container = value;
            }
        }

        public ILogger Logger
        {
            get { return _Log as ILogger ?? (_Log == null ? null : new Util.Logger((NLog.Logger)_Log)); }
            set { _Log = value; }
        }

        public IResourceProvider StringProvider
        {
            get { return _StringProvider; }
        }

        public IDevice Device { get; set; }

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// This default logger is replaced by the one passed to the constructor, even when that one
        /// is null.
        /// </summary>
        protected dynamic _Log = new Util.Logger(NLog.LogManager.GetCurrentClassLogger());

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name of the mediator</param>
        public WidgetMediatorBase(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _WidgetDefinition = widgetDefinition;
            _DeviceWidget = dataConfiguration;
        }

        /// <summary>
        /// Constructor for mediators that pass an NLog logger.
        /// </summary>
        public WidgetMediatorBase(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
            : this(name, dataConfiguration, widgetDefinition, new Util.Logger(logger))
        {
            _Log = logger;
        }

        /// <summary>
        /// The unit label (a resource key, as the controls' SetUnitLabel takes it) of the variable that a
        /// variable-code item selects: the selected entry of that item names the variable, the
        /// variable's definition names its unit item, and that item's selected entry gives the label.
        /// Empty when any of these is missing.
        /// </summary>
        protected string GetPVUnitText(string variableCodeItemName)
        {
            EnumDataItem variableCode = _DeviceWidget == null ? null : _DeviceWidget.GetItem(variableCodeItemName) as EnumDataItem;
            if (variableCode == null || variableCode.CurrentEnumDataValue == null)
            {
                return string.Empty;
            }
            VariableDefinition variableDefinition = Device.GetVariableDefinition(variableCode.CurrentEnumDataValue.Name);
            if (variableDefinition == null || string.IsNullOrEmpty(variableDefinition.Unit))
            {
                return string.Empty;
            }
            EnumDataItem unit = _DeviceWidget.GetItem(variableDefinition.Unit) as EnumDataItem;
            return (unit != null && unit.CurrentEnumDataValue != null && unit.CurrentEnumDataValue.EnumItemDefinition != null)
                ? unit.CurrentEnumDataValue.EnumItemDefinition.Label : string.Empty;
        }

        /// <summary>
        /// Rebuilds the enum list of the widget's item of this name, when it is an enum item.
        /// </summary>
        protected void RefreshEnumItems(string itemName)
        {
            EnumDataItem item = _DeviceWidget == null ? null : _DeviceWidget.GetItem(itemName) as EnumDataItem;
            if (item != null)
            {
                item.RefreshEnumItems();
            }
        }

        /// <summary>
        /// It does the initialization
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// This method gets invoked when next button pressed in the wizard
        /// </summary>
        public virtual void OnNext()
        {
        }

        /// <summary>
        /// This method gets invoked when back button pressed in the wizard
        /// </summary>
        public virtual void OnBack()
        {
        }

        /// <summary>
        /// This method gets invoked when "FINISH" button is pressed in the wizard
        /// </summary>
        public virtual void OnFinish()
        {
        }

        /// <summary>
        /// This method gets invoked when "CANCEL" button on the wizard pressed.
        /// </summary>
        public virtual void OnCancel()
        {
        }

        /// <summary>
        /// This method gets invoked when process of resubscription of dataitems is successfully
        /// completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
        }

        /// <summary>
        ///This method gets invoked before write begins from the client. 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public virtual void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
        }

        /// <summary>
        ///This method gets invoked before Read begins
        /// </summary>
        public virtual void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
        }

        /// <summary>
        /// This method gets invoked once write results are availale from the server.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public virtual void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This method gets invoked once items are updated with device values.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public virtual void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item visibility changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DataItemVisible(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item value changed by the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item value changed by the device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when databitem is removed from the editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DataItemRemoved(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item hidden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DataItemHidden(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item enabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DataItemEnabled(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item disabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DataItemDisabled(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when item added to the widget
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public virtual void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This gets invoked when all preprocessing is done and widget is about to
        /// be subscribed for all of the dataitems
        /// </summary>
        public virtual void InitializeSubscription()
        {
        }

        /// <summary>
        /// This gets invoked when widget is about to close
        /// </summary>
        public virtual void BeforeCloseWidget()
        {
        }

        /// <summary>
        /// This gets invoked when widget is activated (appears on thetop)
        /// </summary>
        public virtual void OnWidgetActivate()
        {
        }

        /// <summary>
        /// This gets invoked when widget is deactivated (no longer appears on the top)
        /// </summary>
        public virtual void OnWidgetDeactivate()
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the references to the definition, controller, container and provider. Nothing here
        /// is disposed; the mediator only lets go of them.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_WidgetDefinition != null)
                {
                    _WidgetDefinition = null;
                }

                if (_DeviceWidget != null)
                {
                    _DeviceWidget = null;
                }

                if (_Container != null)
                {
                    _Container = null;
                }

                if (_StringProvider != null)
                {
                    _StringProvider = null;
                }
            }
        }

        #endregion
    }
}

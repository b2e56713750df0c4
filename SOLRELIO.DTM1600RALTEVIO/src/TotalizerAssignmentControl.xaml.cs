using System;
using System.Windows.Controls;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System.ComponentModel;
using System.Windows;
using NLog;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Interaction logic for TotalizerAssignmentControl.xaml
    /// </summary>
    public partial class TotalizerAssignmentControl : UserControl, IControl, IDisposable, IControlEx, ILocalizable, IContainerControl
    {
        /// <summary>
        /// Backing values for Enabled and Visible; these hold what was last assigned, and the
        /// getters read them without a trip to the dispatcher.
        /// </summary>
        public bool _Enabled = false;
        public bool _Visible = false;
        /// <summary>
        /// Raw value of the enum item the shown text control was last built from. It is compared by
        /// reference, so a boxed value that is equal but newly created still counts as a change.
        /// </summary>
        private object currentvalue;

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>The logger.</value>
        public Logger Logger { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TotalizerAssignmentControl" /> class.
        /// </summary>
        public TotalizerAssignmentControl()
        {
            InitializeComponent();
            ControlList = new ControlCollection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TotalizerAssignmentControl" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public TotalizerAssignmentControl(Logger logger)
        {
        }

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public IWidgetController Controller { get; set; }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public IDevice Device { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SOLRELIO.UI.IControl" /> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public virtual bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    // The setter can be called from a worker thread, and IsEnabled may only be set
                    // on the UI thread. The Invoke call blocks until the UI thread has run it.
                    Dispatcher.Invoke(() =>
                    {
                        _Enabled = this.IsEnabled = value;
                    });
                }
                else
                {
                    _Enabled = this.IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SOLRELIO.UI.IControl" /> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public virtual bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    // The same marshalling as Enabled applies here. False maps to Collapsed rather
                    // than Hidden, so the control gives up its layout space.
                    Dispatcher.Invoke(() =>
                    {
                        _Visible = value;
                        this.Visibility = (value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    });
                }
                else
                {
                    _Visible = value;
                    this.Visibility = (value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // With no bindable data item for this name, the control stays empty and no handler is
            // attached.
            var dataitem = Controller.GetOrCreateBindableDataItem(Definition.Name);
            if (dataitem == null)
            {
                return;
            }

            // Removing the handler before adding it keeps a repeated Initialize from subscribing
            // twice, which would otherwise rebuild the text control twice per change.
            dataitem.PropertyChanged -= TotalizerdataItem_PropertyChanged;
            dataitem.PropertyChanged += TotalizerdataItem_PropertyChanged;
            // This shows a placeholder text control until the first assignment change arrives.
            LoadDefaultControl();
        }

        /// <summary>
        /// Loads the default control.
        /// </summary>
        private void LoadDefaultControl()
        {
            WaveTextDefinition wavetype = new WaveTextDefinition();
            // The placeholder item name is the definition name followed by "1", for example
            // "TotalizerAssign" becomes "TotalizerAssign1".
            wavetype.Name = Definition.Name + 1.ToString();
            wavetype.Label = Definition.Label;
            wavetype.Description = Definition.Description;
            wavetype.TypeOf = "WaveTextControl";
            wavetype.Width = Definition.Width;
            wavetype.ShowUnit = Definition.ShowUnit;
            wavetype.Enabled = this.Definition.Enabled;
            if (!string.IsNullOrEmpty(this.Definition.TextAlignment))
            {
                wavetype.TextAlignment = this.Definition.TextAlignment;
            }
            // Each load replaces the container's whole content with a newly created control, so
            // the previous control is dropped and not reused.
            TotalizerAssignmentContainer.Content = Device.ControlFactory.CreateControl(Controller, null, wavetype) as UIElement;
            if ((TotalizerAssignmentContainer != null) && (TotalizerAssignmentContainer.Content != null))
            {
                TextControl control = TotalizerAssignmentContainer.Content as TextControl;
                if ((control != null) && (control.Text != null))
                {
                    control.Text.ToolTip = Device.ResourceProvider.GetString(Definition.Description);
                }
            }
        }

        /// <summary>
        /// Loads the control.
        /// </summary>
        /// <param name="definition">The definition.</param>
        private void LoadControl(TotalizerAssignmentDefinition definition, EnumDataItem DataItem)
        {
            WaveTextDefinition wavetype = new WaveTextDefinition();
            // The new text control binds to the alternate name of the selected enum entry, so each
            // assignment shows the data item that the entry names.
            wavetype.Name = DataItem.CurrentEnumDataValue.EnumItemDefinition.AlternateName;
            wavetype.Label = Definition.Label;
            wavetype.Description = Definition.Description;
            wavetype.TypeOf = "WaveTextControl";
            wavetype.Width = Definition.Width;
            wavetype.ShowUnit = Definition.ShowUnit;
            wavetype.Enabled = this.Definition.Enabled;
            if (!string.IsNullOrEmpty(this.Definition.TextAlignment))
            {
                wavetype.TextAlignment = this.Definition.TextAlignment;
            }

            // This is recorded before the control is rebuilt, so further notifications that carry
            // the same value object are ignored.
            currentvalue = DataItem.Value;
            TotalizerAssignmentContainer.Content = Device.ControlFactory.CreateControl(Controller, null, wavetype) as UIElement;
            if ((TotalizerAssignmentContainer != null) && (TotalizerAssignmentContainer.Content != null))
            {
                TextControl control = TotalizerAssignmentContainer.Content as TextControl;
                if ((control != null) && (control.Text != null))
                {
                    control.Text.ToolTip = Device.ResourceProvider.GetString(Definition.Description);
                }
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Handles the CultureChanged event of the control.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        public IDPIContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the control list.
        /// </summary>
        /// <value>The control list.</value>
        public ControlCollection ControlList { get; set; }

        /// <summary>
        /// Adds the control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        /// <summary>
        /// Removes the control.
        /// </summary>
        /// <param name="name">The name.</param>
        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Inserts the control.
        /// </summary>
        /// <param name="controlDefinition">The control definition.</param>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        /// <summary>
        /// This delegate matches the handler, so Dispatcher.Invoke can call the handler again on
        /// the UI thread.
        /// </summary>
        private delegate void TotalizerdataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Handles the PropertyChanged event of the DataValueItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void TotalizerdataItem_PropertyChanged(object sender, EventArgs e)
        {

            // Property changes can come from device I/O threads. Off the UI thread, the handler
            // posts itself to the dispatcher and returns, and the work runs on the second pass.
            if (this.Dispatcher.CheckAccess())
            {
                EnumDataItem enumDataItem = sender as EnumDataItem;
                if (enumDataItem != null)
                {

                    // The control is rebuilt only when an enum entry is selected and its value is
                    // a different object from the one last shown.
                    if (enumDataItem.CurrentEnumDataValue != null && enumDataItem.Value != currentvalue)
                    {

                        TotalizerAssignmentDefinition totalizerDefinition = Definition as TotalizerAssignmentDefinition;
                        if (this.Definition != null)
                        {

                            LoadControl(totalizerDefinition, enumDataItem);
                        }
                    }
                }

            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new TotalizerdataItem_PropertyChangedDelegate(TotalizerdataItem_PropertyChanged), sender, e);
            }


        }

        public void Dispose()
        {

        }
    }
}

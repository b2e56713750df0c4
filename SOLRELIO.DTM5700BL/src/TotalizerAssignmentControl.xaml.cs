/*
 * A WPF control that shows one text control whose bound item follows an enum data item named by
 * its definition. Initialize subscribes to that item's property changes and builds a default text
 * control. Later changes on the item are marshalled onto the UI thread. Each one rebuilds the text
 * control, bound to the AlternateName of the current enum value, unless the value matches the last
 * one shown. Definition, Controller and Device must be set before Initialize, and Enabled and
 * Visible push their values to the UI thread.
 */
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.Configuration;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Network;
using System.Windows.Threading;
using System.Windows;
using System.ComponentModel;
namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Interaction logic for TotalizerAssignmentControl.xaml
    /// </summary>
    public partial class TotalizerAssignmentControl : IControlEx
    {
        #region Variables
        /// <summary>
        /// Holds the enum item's value from the last rebuild. It is compared with != on object,
        /// which compares references for boxed values, so an equal value in a new box still
        /// triggers a rebuild.
        /// </summary>
        private object currentvalue;
        /// <summary>
        /// Backing fields for Enabled and Visible; writing them directly skips the UI update that
        /// the properties perform.
        /// </summary>
        public bool _Enabled = true;
        public bool _Visible = true;
        public ILogger Logger { get; set; }
        #endregion

        #region Constructor(s)
        public TotalizerAssignmentControl()
        {
            // Builds the XAML tree, including the TotalizerAssignmentContainer used by both load
            // methods.
            InitializeComponent();
            ControlList = new ControlCollection();
        }

        public TotalizerAssignmentControl(ILogger logger)
        {
        }
        #endregion

        #region IControl Methods
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IDevice Device { get; set; }

        /// <summary>
        /// Stores the flag, then sets IsEnabled on the UI thread, waiting through Dispatcher.Invoke
        /// when called from another thread.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(() => { this.IsEnabled = value; });
                }
                else
                {
                    this.IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// False collapses the control, so it takes no layout space, rather than just hiding it.
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return _Visible;
            }

            set
            {
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(() => { this.Visibility = (value == true ? Visibility.Visible : Visibility.Collapsed); });
                }
                else
                {
                    this.Visibility = (value == true ? Visibility.Visible : Visibility.Collapsed);
                }
            }
        }

        public void Initialize()
        {
            // If there is no bindable item for the definition's name, there is no subscription and
            // no text control.
            DataItem item = Controller.GetOrCreateBindableDataItem(this.Definition.Name);
            if (item == null)
            {
                return;
            }
            // Removing the handler before adding it keeps a single subscription if Initialize runs
            // more than once.
            item.PropertyChanged -= TotalizerdataItem_PropertyChanged;
            item.PropertyChanged += TotalizerdataItem_PropertyChanged;
            LoadDefaultControl();
        }

        private void LoadDefaultControl()
        {
            WaveTextDefinition definition = new WaveTextDefinition();
            // Appending the number 1 produces a string: a definition named "Total" gives "Total1".
            definition.Name = this.Definition.Name + 1;
            definition.Label = this.Definition.Label;
            definition.Description = this.Definition.Description;
            definition.TypeOf = "WaveTextControl";
            definition.Width = Definition.Width;
            definition.ShowUnit = Definition.ShowUnit;
            definition.Enabled = Definition.Enabled;
            if (!string.IsNullOrEmpty(Definition.TextAlignment))
            {
                definition.TextAlignment = Definition.TextAlignment;
            }
            // A factory result that is not a UIElement leaves the container empty, and the tooltip
            // step is skipped.
            TotalizerAssignmentContainer.Content = this.Device.ControlFactory.CreateControl(this.Controller, null, definition) as UIElement;
            if (this.TotalizerAssignmentContainer != null && this.TotalizerAssignmentContainer.Content != null)
            {
                TextControl _textControl = this.TotalizerAssignmentContainer.Content as TextControl;

                if (_textControl != null)
                {
                    if (_textControl.Text != null)
                    {
                        // The tooltip text is the resource string looked up with the definition's
                        // Description as its key.
                        _textControl.Text.ToolTip = Device.ResourceProvider.GetString(Definition.Description);
                    }
                }


            }
        }
        /// <summary>
        /// Builds the same text control as LoadDefaultControl but binds it to the AlternateName of
        /// the enum item's current value. It also records that value so the change handler can skip
        /// repeats.
        /// </summary>
        private void LoadControl(TotalizerAssignmentDefinition definition, EnumDataItem DataItem)
        {
            WaveTextDefinition textDefinition = new WaveTextDefinition();
            textDefinition.Name = DataItem.CurrentEnumDataValue.EnumItemDefinition.AlternateName;
            textDefinition.Label = this.Definition.Label;
            textDefinition.Description = this.Definition.Description;
            textDefinition.TypeOf = "WaveTextControl";
            textDefinition.Width = Definition.Width;
            textDefinition.ShowUnit = Definition.ShowUnit;
            textDefinition.Enabled = Definition.Enabled;
            if (!string.IsNullOrEmpty(Definition.TextAlignment))
            {
                textDefinition.TextAlignment = Definition.TextAlignment;
            }
            currentvalue = DataItem.Value;
            TotalizerAssignmentContainer.Content = this.Device.ControlFactory.CreateControl(this.Controller, null, textDefinition) as UIElement;
            if (this.TotalizerAssignmentContainer != null && this.TotalizerAssignmentContainer.Content != null)
            {
                TextControl _textControl = this.TotalizerAssignmentContainer.Content as TextControl;

                if (_textControl != null)
                {
                    if (_textControl.Text != null)
                    {
                        _textControl.Text.ToolTip = Device.ResourceProvider.GetString(Definition.Description);
                    }
                }
            }
        }
        public void Close()
        { }

        public void OnCultureChanged(string culture)
        {

        }

        public IDPIContainer Container { get; set; }

        public ControlCollection ControlList { get; set; }

        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        #endregion

        #region Private Event Handlers

        private delegate void TotalizerdataItem_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);
        /// <summary>
        /// Runs the rebuild only on the UI thread. A call from another thread is re-sent through
        /// Dispatcher.Invoke with the same arguments, which waits until the UI thread has handled
        /// it.
        /// </summary>
        private void TotalizerdataItem_PropertyChanged(object sender, System.EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                EnumDataItem _enumDataItem = sender as EnumDataItem;
                if (_enumDataItem != null)
                {
                    // A change with no current enum value, or with the value already shown, does
                    // not rebuild.
                    if ((_enumDataItem.CurrentEnumDataValue != null) && (_enumDataItem.Value != currentvalue))

                    {
                        TotalizerAssignmentDefinition readOnlySourceControlDefinition = this.Definition as TotalizerAssignmentDefinition;
                        if (this.Definition != null)
                        {
                            LoadControl(readOnlySourceControlDefinition, _enumDataItem);
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new TotalizerdataItem_PropertyChangedDelegate(TotalizerdataItem_PropertyChanged), sender, e);
            }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        { }
        #endregion
    }
}

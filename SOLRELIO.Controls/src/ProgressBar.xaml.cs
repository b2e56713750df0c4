using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Localization;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : DataControl
    {
        public ProgressBar()

        {
            InitializeComponent();
        }

        #region DataControl implementation

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
        }

        #endregion

        #region IBindControl

        public override ControlDefinition CreateControlDefinition()
        {
            var controlDefinition = new ControlDefinition();
            controlDefinition.Name = ControlName;
            controlDefinition.Label = ControlLabel;
            controlDefinition.Enabled = Enabled;
            controlDefinition.Visible = Visible;
            controlDefinition.IncludeIf = IncludeIf;
            return controlDefinition;
        }

        protected override void ApplyControlState()
        {
        }


        #endregion


        #region IControl implementation

        public override void Initialize()
        {
            // The data item is set and the text updated before base initialization, which relies
            // on them being present.
            SetDataItem(Definition.DataItem);

            UpdateText();
            base.Initialize();

            InitializeConverter();

            var control = Definition as ProgressBarDefinition;
            if (control == null) return;

            // Range comes from the definition; without a ProgressBarDefinition the WPF defaults of
            // 0 to 100 remain.
            Progress.Minimum = control.Minimum;
            Progress.Maximum = control.Maximum;

            // separate this from the device change so that it can be bound to an item in progress.
            DataContext = this;

        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Moves the bar to the value (screens call it from their timers, off the UI thread).
        /// </summary>
        public void SetValue(int value)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => { Progress.Value = value; }));
                return;
            }
            Progress.Value = value;
        }

        #endregion
    }
}

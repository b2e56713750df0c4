/*
 * Shows a button described by a ButtonDefinition and runs its configured action when clicked.
 * Initialize reads size, margin and alignment from the definition and either activates the button
 * or disables and hides it, depending on whether a horizontal alignment is given; it needs
 * Definition, Controller and Device set beforehand. The caption is looked up through the
 * controller's resource provider, set during Initialize and refreshed when the device's language
 * changes. Hovering shows the description as tooltip and help text and reports the label to the
 * controller, and Dispose detaches the mouse and click handlers.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;

using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Common;


namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for ButtonControl
    /// </summary>
    public partial class ButtonControl : DataControl
    {
        public IDPIContainer Container { get; set; }
 
        #region Constructor
        public ButtonControl()
        {
            InitializeComponent();
            this.MouseEnter += new MouseEventHandler(ButtonControl_MouseEnter);
        }

        /// <summary>
        /// Does nothing until a definition is assigned; Definition.Description and Label are
        /// resource keys, looked up through the resource provider.
        /// </summary>
        void ButtonControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Definition == null)
            {
                return;
            }

            if (sender == this)
            {
                if (!string.IsNullOrEmpty(Definition.Description))
                {
                    btn.ToolTip = Controller.ResourceProvider.GetString(Definition.Description);
                    Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
                }
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
            }
        }
        #endregion

        #region IInitialize Memembers
        public override void Initialize()
        {
            // Requires Definition to be a ButtonDefinition.
            ButtonDefinition cmd = this.Definition as ButtonDefinition;
            if (!string.IsNullOrWhiteSpace(cmd.Margin))
            {
                // Margin must hold at least four comma-separated numbers in left, top, right,
                // bottom order, parsed with the current culture; "4,2,4,2" gives 4 left and right
                // and 2 top and bottom. Empty entries are dropped, so "4,,2,4,2" parses the same
                // way.
                string[] strings = cmd.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                btn.Margin = new Thickness(Convert.ToDouble(strings[0]), Convert.ToDouble(strings[1]), Convert.ToDouble(strings[2]), Convert.ToDouble(strings[3]));
            }
            // Zero or negative sizes keep the template's own values.
            if (cmd.Height > 0)
            {
                btn.Height = cmd.Height;
            }

            if (cmd.MinWidth > 0)
            {
                btn.MinWidth = cmd.MinWidth;
            }

            if(cmd.Width >0)
            {
                btn.Width=cmd.Width;
            }

            if (!string.IsNullOrEmpty(cmd.HorizontalAlignment))
            {
                // Matching ignores case; an unrecognized value keeps the default alignment but
                // still activates the button below.
                switch (cmd.HorizontalAlignment.ToLower())
                {
                    case "center":
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case "left":
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case "right":
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    case "stretch":
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        break;
                }
               
                // The click handler, caption, default-button flag and enabled and visible state
                // are applied only in this branch.
                btn.Click += new System.Windows.RoutedEventHandler(btn_Click);
                this.IsEnabled = Definition.Enabled;
                Visible = Definition.Visible;
                btn.DataContext = this.Definition;
                btn.IsDefault = Definition.IsDefault;
                ApplyLabels();
            }
            else
            {
                // Without a horizontal alignment the button is switched off, and the definition
                // itself is marked disabled and hidden, so later readers of the definition see
                // that as well.
                this.IsEnabled = false;
                Visible = false;
                cmd.Enabled = false;
                cmd.Visible = false;
                btn.DataContext = cmd;
            }

            if (!string.IsNullOrEmpty(cmd.VerticalAlignment))
            {
                // Matching ignores case; unrecognized values keep the default alignment.
                switch (cmd.VerticalAlignment.ToLower())
                {
                    case "bottom":
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    case "center":
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                    case "stretch":
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        break;
                    case "top":
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                }
            }

            // Language changes go to OnCultureChanged, which re-reads the caption.
            Device.ResourceProvider.LanguageChanged += OnCultureChanged;
        }

        void btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ButtonDefinition cmd = this.Definition as ButtonDefinition;
            
            //Always set focus on the button if its clicked before change gets updated.
            (sender as System.Windows.Controls.Button).Focus();
            
            // An action runs only when the device, the controller and a ButtonDefinition are all
            // present.
            if(Device!=null &&  Controller !=null && cmd != null)
            {
                // ActionType is matched case-sensitively; any other value makes the click do
                // nothing beyond taking focus.
                if(!string.IsNullOrEmpty(cmd.ActionType) && cmd.ActionType.Equals("UseCase"))
                {
                    Device.LaunchUseCase(cmd.Action);
                }
                else if ("Event".Equals(cmd.ActionType))
                {
                    
                    Controller.ExecuteEvent(cmd.Action);
                }
                else if ("Operation".Equals(cmd.ActionType))
                {
                    Controller.ExecuteOperation(cmd.Action);
                }
            }
        }
        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        private void ApplyLabels()
        {
            // The displayed text is the value of the Definition.Label key for the current
            // language.
            btn.Content = Controller.ResourceProvider.GetString(Definition.Label);
        }
        #endregion              
        
        /// <summary>
        /// Set Label
        /// </summary>
        /// <param name="Label"></param>
        public override void SetLabel(string Label)
        {
            
            btn.Content = Controller.ResourceProvider.GetString(Definition.Label);
        }

        #region Close
        public override void Close()
        {
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Removing a new delegate instance works because delegates for the same method and
                // target compare equal.
                this.MouseEnter -= new MouseEventHandler(ButtonControl_MouseEnter);
                btn.Click -= new System.Windows.RoutedEventHandler(btn_Click);
            }

            base.Dispose(disposable);
        }
        #endregion

        #region ILanguageNotify members
        public override void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }
        #endregion
    }
}

/*
 * A data-bound text box control configured from a control definition. Initialize copies the
 * definition's enabled state, background, width and margin onto the inner TextBox and takes a tab
 * index from the device's control factory. Text input and key events on that box call
 * OnDataChanged, which marks the bound DataItem as hot while the user edits. Mouse-over sends the
 * definition's localized description and label to the controller. CreateControlDefinition builds
 * the reverse: a line, wave or plain text definition filled from the control's current properties.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;

using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Common;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for DTMTextControl.xaml
    /// </summary>
    public partial class DTMTextControl : DataControl
    {
        #region Fields

        private int _MaxLength;

        #endregion

        public override bool Enabled
        {
            get
            {
                // Enabled is mapped onto the inner box's read-only flag, and the key and text
                // handlers test that flag before marking data as changed.
                return !Text.IsReadOnly;
            }
            set
            {
                Text.IsReadOnly = !value;
            }
        }
        public int MaxLength
        {
            get { return _MaxLength; }
            set { _MaxLength = value; }
        }
        /// <summary>
        /// Records whether the most recent KeyDown was a Ctrl key itself; the KeyDown of any other
        /// key clears it.
        /// </summary>
        public bool IsControlKeyDown { get; set; }

        #region Constructor(s)

        public DTMTextControl() : base()
        {
            InitializeComponent();
            this.MouseEnter += new MouseEventHandler(SOLRELIOLineText_MouseEnter);
        }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();
        }

        #endregion

        #region Events

        private void SOLRELIOLineText_MouseEnter(object sender, MouseEventArgs e)
        {
            // Returns early until a definition is assigned, since the help text and label come
            // from it; both are used as resource keys through the controller's resource provider.
            if (Definition == null) return;
            if (sender == this)
            {
                Controller.ShowControlHelp(Controller.ResourceProvider.GetString(Definition.Description));
                Controller.ShowControlLabel(Controller.ResourceProvider.GetString(Definition.Label));
            }
        }

        private void Text_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            // Keys that change the text without raising text input, such as Backspace, Delete and
            // Ctrl+X, are caught here; flagging again after KeyDown is harmless because
            // OnDataChanged only sets IsHot to true.
            if (!textBox.IsReadOnly)
            {
                if (Key.Space == e.Key) OnDataChanged();
                if (Key.V == e.Key && this.IsControlKeyDown) OnDataChanged();
                if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control) OnDataChanged();
                if (e.Key == Key.Back || e.Key == Key.Delete) OnDataChanged();
            }
        }

        private void Text_KeyDown(object sender, KeyEventArgs e)
        {
            if ((Key.LeftCtrl == e.Key) || (Key.RightCtrl == e.Key))
            {
                IsControlKeyDown = true;
            }
            else
            {
                IsControlKeyDown = false;
            }

            if (Keyboard.Modifiers == ModifierKeys.Control && Key.V == e.Key) OnDataChanged();
            if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control) OnDataChanged();

            if (e.Key == Key.Back || e.Key == Key.Delete) OnDataChanged();

            TextBox t = (TextBox)sender;

            if (t != null)
            {
                // A read-only or disabled box marks every key handled and skips the sign insertion
                // below.
                if (t.IsReadOnly || t.IsEnabled == false)
                {
                    e.Handled = true;
                    return;
                }
                // Keypad plus and minus are inserted at the caret and handled here; for example,
                // text "12" with the caret at 1 becomes "1+2" with the caret at 2. Any selection
                // is not replaced.
                if (e.Key == Key.Add || e.Key == Key.Subtract)
                {
                    string theText = (e.Key == Key.Add ? "+" : "-");

                    // Assigning Text resets the caret, so the position is saved first and restored
                    // one past the inserted sign.
                    int savedPosition = t.CaretIndex;
                    t.Text = t.Text.Insert(t.CaretIndex, theText);
                    t.CaretIndex = savedPosition + 1;
                    OnDataChanged();
                    e.Handled = true;
                }
            }
        }

        private void Text_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (!textBox.IsReadOnly)
            {
                OnDataChanged();
            }
        }

        private void Text_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount above 2 means a triple click selects all text; single and double clicks
            // keep the TextBox's own behaviour.
            if (e.ClickCount > 2)
            {
                Text.SelectAll();
                Text.Focus();
            }
        }
        #endregion

        #region Public Functions

        protected override void Dispose(bool disposable)
        {
            if (disposable == true)
            {
                // Unhooks the MouseEnter handler added in the constructor.
                this.MouseEnter -= SOLRELIOLineText_MouseEnter;
            }
            base.Dispose(disposable);
        }

        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition controlDefinition = null;

            // A ControlType other than these three leaves controlDefinition null, and the
            // assignments below then throw NullReferenceException.
            switch (ControlType)
            {
                case ControlStyle.Line:
                    controlDefinition = new LineTextDefinition();
                    break;
                case ControlStyle.Wave:
                    controlDefinition = new WaveTextDefinition();
                    break;
                case ControlStyle.Plain:
                    controlDefinition = new TextDefinition();
                    break;
            }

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

        public override void Initialize()
        {
            base.Initialize();
            InitializeConverter();
            // Both the read-only flag, through Enabled, and IsEnabled on the inner box follow the
            // definition.
            this.Enabled = Definition.Enabled;
            this.Text.IsEnabled = Definition.Enabled;
            
            
            if (!string.IsNullOrEmpty(Definition.Background))
            {
                // The string goes through BrushConverter, so it accepts what a XAML brush
                // attribute accepts, such as a color name or #AARRGGBB; an unparsable value
                // throws.
                BrushConverter converter = new BrushConverter();

                Brush newBack = (Brush)converter.ConvertFrom(Definition.Background);

                this.Text.Background = newBack;
            }

            // A width of -1 means unset, which leaves the box's own sizing in place.
            if (Definition.Width != -1)
            {
                Text.Width = (double)Definition.Width;
            }

            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                string[] values = Definition.Margin.Split(',');

                Margin = new Thickness(Convert.ToDouble(values[0]),
                    Convert.ToDouble(values[1]), Convert.ToDouble(values[2]), Convert.ToDouble(values[3]));
            }
            ApplyControlState();
            // The control is its own data context, so bindings in its XAML resolve against its own
            // properties.
            this.DataContext = this;

            Text.TabIndex = Device.ControlFactory.GetTabOrder();
            Text.IsTabStop = true;
        }

        private void OnDataChanged()
        {
            // Only marks the item hot; with no DataItem bound, the edit is not flagged anywhere.
            if (DataItem != null)
                DataItem.IsHot = true;
        }

        public override void Close()
        {
            base.Close();
        }
        #endregion

        #region Private Function(s)

        private delegate void SetStatusVisibilityDelegate(Visibility visibility);

        private delegate void SetUnitmarginDelegate(string Margin);

     
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);
            StatusIcon.SetStatus(status);
        }

        public void SetStatusVisibility(Visibility visibility)
        {
            // WPF elements may only be changed on their dispatcher thread, so a call from another
            // thread is sent back through a delegate that re-enters this method; Invoke blocks
            // until it has run.
            if (this.Dispatcher.CheckAccess())
            {
                StatusIcon.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusVisibilityDelegate(SetStatusVisibility), visibility);
            }
        }

        #endregion
    }
}

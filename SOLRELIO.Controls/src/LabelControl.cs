using System.Windows.Controls;
using System.Windows.Data;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Read-only data control: shows the label, the formatted value and the unit of its data item.
    /// ControlType decides the arrangement: Wave puts the label above value and unit, Line puts
    /// all three in one row, TextUnit leaves the label out and Plain shows the value alone.
    /// </summary>
    public class LabelControl : DataControl
    {
        private readonly StackPanel _Panel = new StackPanel();
        private readonly StackPanel _ValuePanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private readonly TextBlock _Label = new TextBlock();
        private readonly TextBlock _Value = new TextBlock();
        private readonly TextBlock _Unit = new TextBlock();

        public LabelControl()
        {
            _Label.SetBinding(TextBlock.TextProperty, new Binding("LabelText"));
            _Value.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            _Unit.SetBinding(TextBlock.TextProperty, new Binding("UnitText"));
            _ValuePanel.Children.Add(_Value);
            _ValuePanel.Children.Add(_Unit);
            _Panel.Children.Add(_Label);
            _Panel.Children.Add(_ValuePanel);
            Content = _Panel;
            DataContext = this;
        }

        public override void Initialize()
        {
            base.Initialize();
            UpdateText();
        }

        protected override void ApplyControlState()
        {
            _Panel.Orientation = ControlType == ControlStyle.Line ? Orientation.Horizontal : Orientation.Vertical;
            _Label.Visibility = ControlType == ControlStyle.Wave || ControlType == ControlStyle.Line ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            _Unit.Visibility = ControlType == ControlStyle.Plain ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
    }
}

/*
 * Configures the control from its Definition. After the base setup and InitializeConverter, it
 * copies the enabled flag, an optional background brush, a text alignment and a width onto
 * EnumLabel, and a margin onto the control itself. It then applies the control state and makes the
 * control its own DataContext. A culture change only reapplies the labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Windows.Markup;

namespace SOLRELIO.Controls
{
    public partial class EnumTextBox
    {
        #region Constructor

        public EnumTextBox()
        {
            InitializeComponent();
        }

        #endregion

        #region Implementation

        public override void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        #region Initialize

        public override void Initialize()
        {
            
            base.Initialize();
            InitializeConverter();
            EnumLabel.IsEnabled = Definition.Enabled;
            if (!string.IsNullOrEmpty(Definition.Background))
            {
                var converter = new System.Windows.Media.BrushConverter();
                // BrushConverter parses the string as a WPF color, such as a named color or
                // #FF0000, into a solid brush.
                var brush = (Brush)converter.ConvertFromString(Definition.Background);
                EnumLabel.Background = brush;
            }
            if (!string.IsNullOrEmpty(Definition.TextAlignment))
            {
                // Matching is case-insensitive through ToLower; any other value leaves the current
                // alignment.
                switch (Definition.TextAlignment.ToLower())
                {
                    case "center":
                        EnumLabel.TextAlignment = TextAlignment.Center;
                        break;
                    case "right":
                        EnumLabel.TextAlignment = TextAlignment.Right;
                        break;
                    case "left":
                        EnumLabel.TextAlignment = TextAlignment.Left;
                        break;
                }
            }
            // -1 marks a width that is not set, so the label keeps its own sizing.
            if (Definition.Width != -1)
            {
                EnumLabel.Width = Definition.Width;
            }
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                // Margin is four comma-separated numbers in left, top, right, bottom order, so
                // "5,0,5,0" gives 5 pixels on each side; fewer than four parts throws
                // IndexOutOfRangeException.
                string[] margins = Definition.Margin.Split(new Char[] { ',', });
                this.Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }
            ApplyControlState();
            // Bindings in the control's XAML then resolve against its own properties.
            this.DataContext = this;
        }
        #endregion

        #endregion
    }
}

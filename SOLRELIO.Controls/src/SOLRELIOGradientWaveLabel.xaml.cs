/*
 * Binds the control to itself as its own data context, unregisters it from the device before the
 * base class closes it, and reapplies its labels whenever the culture changes.
 */
using System.Windows;
using System.Windows.Controls;

using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Common;
using System.Windows.Media.Effects;

namespace SOLRELIO.Controls
{
    public partial class SOLRELIOGradientWaveLabel : DataControl
    {
        public SOLRELIOGradientWaveLabel()
        {
            InitializeComponent();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Bindings in the markup resolve against this control's own properties rather than a
            // separate data object.
            this.DataContext = this;
        }



        public override void Close()
        {
            Device.RemoveControl(this);
            base.Close();
        }
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();
        }
    }
}

/*
 * A read-only, non-focusable text box that shows a label from a control definition, translated
 * through the device's resource provider. Once Definition and Device are set, Initialize calls
 * ApplyLabels to fill the text. If the definition is a StaticTextBlockDefinition, it then applies
 * width, font weight, alignment, margin, background and Enabled, and subscribes to
 * LanguageChanged. Language changes and OnCultureChanged both rebuild the text with ApplyLabels,
 * and Dispose unsubscribes and clears Device. Enabled, Visible and SetLabelText go through the UI
 * dispatcher, so other threads can call them.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    public class StaticTextBox: TextBox, IControl, IDisposable, IControlEx, ILocalizable
    {
        public IDPIContainer Container { get; set; }
        #region IControl - Properties

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public SOLRELIO.Network.IDevice Device { get; set; }

        public bool Enabled
        {
            get { return IsEnabled; }
            set
            {
                // Setters may be called from the device thread, so they marshal onto the UI
                // dispatcher.
                if (!Dispatcher.CheckAccess())
                {
                    // Dispatcher.Invoke blocks the calling thread until the UI thread has applied
                    // the value.
                    Dispatcher.Invoke(new Action(() => { IsEnabled = value; }), null);
                    
                }
                else
                {
                    IsEnabled = value;
                }
                
                
            }
        }

        /// <summary>
        /// Holds the last requested visibility, which the getter returns even if Visibility is
        /// changed some other way.
        /// </summary>
        public bool _Visible;
        public bool Visible { get
        {
            return _Visible;
        }
                              set
                              {
                                  // The field is stored at once, so the getter returns the new
                                  // value before the UI has caught up.
                                  _Visible = value;
                                  if (!(Dispatcher).CheckAccess())
                                  {
                                      // False maps to Collapsed rather than Hidden, so a hidden
                                      // box takes no layout space.
                                      Dispatcher.Invoke((Action)(() => this.Visibility = value ? Visibility.Visible : Visibility.Collapsed), null);
                                  }
                                  else
                                  {
                                      Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                                  }
                              } }

        #endregion

        #region Disposable

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed cleanup runs, and only for true. A second call finds Device null and
        /// does nothing.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Device != null)
                {
                    Device.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    Device = null;
                }

            }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// The box takes no focus and is left out of tab navigation, so keyboard users move past
        /// it.
        /// </summary>
        public StaticTextBox()
        {
            VerticalAlignment = VerticalAlignment.Center;
            Focusable = false;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);
        }

        #endregion
        #region Localization

        /// <summary>
        /// Text is rebuilt from scratch each time, so a repeat call replaces the label instead of
        /// adding to it. It also overwrites any text set with SetLabelText.
        /// </summary>
        public void ApplyLabels()
        {
            // Each level of TabIndent prefixes four spaces, e.g. 2 gives eight spaces before the
            // label.
            if (Definition.TabIndent > 0)
            {
                int tab = Definition.TabIndent;
                var indentedLabel = new StringBuilder();
                // The check above keeps negative values out, so this countdown always reaches
                // zero.
                while (tab != 0)
                {
                    indentedLabel.Append("    ");
                    tab--;
                }
                indentedLabel.Append(Device.ResourceProvider.GetString(Definition.Label));
                Text = indentedLabel.ToString();
            }
            else
            {
                Text = Device.ResourceProvider.GetString(Definition.Label);
            }

            // Bindings inside the box resolve against its own properties.
            DataContext = this;
        }

       

        #endregion

        #region Initialize
        /// <summary>
        /// Definition and Device must be set before this is called; ApplyLabels dereferences both.
        /// </summary>
        public void Initialize()
        {
            // A default of 1 left and right and 5 top and bottom, replaced when the definition
            // supplies a Margin.
            Margin = new Thickness(1, 5, 1, 5);

            // apply label
            ApplyLabels();

            // Layout settings come only from a StaticTextBlockDefinition. For any other definition
            // Initialize stops here, which also skips Enabled and the language subscription.
            var control = Definition as StaticTextBlockDefinition;
            if (control == null) return;

            // The value -1 keeps the automatic width.
            if (control.Width != -1)
                Width = control.Width;

            // The box is disabled to make it read-only, but Enabled from the definition is applied
            // later and overrides this.
            IsEnabled = false;

            //cambiado a 220 porque el texto perm4_7_area cortaba las lineas.
            MinWidth = 220;

            // Unknown weight or alignment strings leave the current value unchanged.
            switch (control.FontWeight)
            {
                // Weight names are matched with exact case, unlike the alignment values below,
                // which are lowercased first.
                case "Normal":
                    FontWeight = FontWeights.Normal;
                    break;
                case "SemiBold":
                    FontWeight = FontWeights.SemiBold;
                    break;
                case "Bold":
                    FontWeight = FontWeights.Bold;
                    break;
            }

            // Centered by default, and changed only by a recognized TextAlignment value.
            HorizontalAlignment = HorizontalAlignment.Center;

            if (!String.IsNullOrEmpty(control.TextAlignment))
            {
                switch (control.TextAlignment.ToLower())
                {
                    case "center":
                        HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case "left":
                        HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case "right":
                        HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    case "stretch":
                        HorizontalAlignment = HorizontalAlignment.Stretch;
                        break;
                }
            }

            VerticalAlignment = VerticalAlignment.Center;

            if (!String.IsNullOrEmpty(control.VerticalAlignment))
            {
                switch (control.VerticalAlignment.ToLower())
                {
                    case "center":
                        VerticalAlignment = VerticalAlignment.Center;
                        break;
                    case "bottom":
                        VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    case "top":
                        VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case "stretch":
                        VerticalAlignment = VerticalAlignment.Stretch;
                        break;
                }
            }


            if (!String.IsNullOrWhiteSpace(control.Margin))
            {
                // Expects exactly four comma-separated numbers, left, top, right, bottom, parsed
                // with the current culture.
                String[] margins = Definition.Margin.Split(',');
                // For example, "2,4,2,4" gives left 2, top 4, right 2, bottom 4. Fewer than four
                // parts throws IndexOutOfRangeException, and a non-numeric part throws
                // FormatException.
                Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]),
                    Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }

            // Background
            if (!String.IsNullOrEmpty(Definition.Background))
            {
                var converter = new BrushConverter();
                // BrushConverter accepts color names or hex forms such as "#FF0000". An
                // unrecognized string throws.
                var brush = (Brush)converter.ConvertFrom(Definition.Background);
                Background = brush;
            }
            
            // Set through the Enabled property so the dispatcher check applies. This replaces the
            // IsEnabled = false set earlier.
            Enabled = Definition.Enabled;

            

            // Subscribes to language changes so the label follows the culture; the handler is
            // removed in Dispose.
            Device.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        /// <summary>
        /// ApplyLabels reads the string from the provider, so the culture argument is not needed
        /// here.
        /// </summary>
        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }
        #endregion
        #region Methods

        /// <summary>
        /// The text stays until the next ApplyLabels call, for example after a language change.
        /// </summary>
        public void  SetLabelText(string text)
        {
            // Invoke blocks the caller until the UI thread has set the text.
            Dispatcher.Invoke(new Action(() => Text = text), null);
        }

        public void Close()
        {
            // This only removes the box from the device; the LanguageChanged handler stays
            // attached until Dispose.
            Device.RemoveControl(this);
        }

        #endregion

        #region ILocalizable 
        /// <summary>
        /// Does the same as the LanguageChanged handler and rebuilds the label from the provider.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }
        #endregion
    }
}

/*
 * Displays a localized, non-focusable label from a StaticTextBlockDefinition. Initialize first
 * writes the label through ApplyLabels, then applies width, wrapping, font, alignment, margin and
 * background, and finally subscribes to the device's language-change event so that the label is
 * written again in the new language. OnCultureChanged reruns ApplyLabels in the same way. Dispose
 * removes the subscription and drops Device and Container. Definition and Device must be set
 * before Initialize for the label to be localized.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SOLRELIO.Common;
using Application = System.Windows.Application;
using FontFamily = System.Windows.Media.FontFamily;
using VerticalAlignment = System.Windows.VerticalAlignment;
using SOLRELIO.UI;
using SOLRELIO.Localization;

namespace SOLRELIO.Controls
{
    public class StaticTextBlock : TextBlock, IControl, IDisposable, IControlEx, ILocalizable
    {
        public bool _Enabled;
        public bool _Visible;

        public SOLRELIO.UI.IDPIContainer Container { get; set; }

        /// <summary>
        /// The label never takes keyboard focus and is skipped during tab navigation. It is
        /// centered vertically until Initialize applies the definition.
        /// </summary>
        public StaticTextBlock()
        {
            VerticalAlignment = VerticalAlignment.Center;

            Focusable = false;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.None);
        }

        public SOLRELIO.Common.ControlDefinition Definition { get; set; }
        public SOLRELIO.UI.IWidgetController Controller { get; set; }
        public SOLRELIO.Network.IDevice Device { get; set; }

        /// <summary>
        /// Enabled only stores the flag. The write is done on the UI thread, and a caller on
        /// another thread waits for it.
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                                                            {
                                                                _Enabled = value;
                                                            }));
                    return;

                }
                _Enabled = value;
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // The flag is stored on the calling thread before the Visibility change is sent to
                // the UI thread. False collapses the label instead of hiding it.
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }));
                }
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Applies the labels to UI Text Block.
        /// </summary>
        public virtual void ApplyLabels()
        {
            // Without a definition the current Text is kept and DataContext is not set.
            if (Definition == null)
            {
                return;
            }
            // Each indent level prefixes four spaces, e.g. TabIndent 2 gives eight spaces before
            // the label. Both branches need Device and its ResourceProvider.
            if (Definition.TabIndent > 0 && Device != null && Device.ResourceProvider != null)
            {
                int tabIndent = Definition.TabIndent;

                StringBuilder TabText = new System.Text.StringBuilder();

                while (tabIndent != 0)
                {
                    TabText.Append("    ");
                    tabIndent--;
                }
                TabText.Append(Device.ResourceProvider.GetString(Definition.Label));
                Text = TabText.ToString();
            }
            else if (Device != null && Device.ResourceProvider != null)
            {
                Text = Device.ResourceProvider.GetString(Definition.Label);

            }
            // Even when Device or its ResourceProvider is missing and Text was not changed, the
            // control is still made its own DataContext.
            this.DataContext = this;
        }

        public void Initialize()
        {
            // Applying The Manifest To Control.
            StaticTextBlockDefinition definition = Definition as StaticTextBlockDefinition;

            // Only a StaticTextBlockDefinition is applied. For anything else Initialize returns
            // before it subscribes to language changes.
            if (definition == null)
            {
                return;
            }

            // Apply Labels
            ApplyLabels();

            // A width of -1 keeps the automatic width.
            if (definition.Width != -1)
            {
                this.Width = definition.Width;
            }

            // "true" in any letter case turns wrapping on. Any other non-empty value turns it off,
            // and an empty value keeps the current setting.
            if (!string.IsNullOrEmpty(definition.TextWrapping) && definition.TextWrapping.ToLower() == "true")
                TextWrapping = TextWrapping.Wrap;
            else if (!string.IsNullOrEmpty(definition.TextWrapping))
                TextWrapping = TextWrapping.NoWrap;


            // FontWeight must not be null because it is lower-cased directly. A name that does not
            // match leaves the weight as it is.
            switch (definition.FontWeight.ToLower())
            {
                case "normal":
                    {
                        FontWeight = FontWeights.Normal;
                        break;
                    }
                case "semibold":
                    {

                        FontWeight = FontWeights.SemiBold;
                        break;
                    }
                case "bold":
                    {
                        FontWeight = FontWeights.Bold;
                        break;
                    }
            }

            // A font size of 0 falls back to 10pt. FontSizeConverter turns points into
            // device-independent pixels at 96 per inch, so 10pt becomes 10 × 96 / 72, about 13.33.
            if (definition.FontSize != 0)
            {
                FontSize = definition.FontSize;
            }
            else
                FontSize = (double)(new FontSizeConverter().ConvertFrom("10pt"));

            // Center is set first so that an empty or unknown TextAlignment still leaves the label
            // centered. This value positions the element itself, not the text inside it.
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            if (!string.IsNullOrEmpty(definition.TextAlignment))
            {
                switch (definition.TextAlignment.ToLower())
                {
                    case "center":
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            break;
                        }
                    case "left":
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            break;
                        }
                    case "right":
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                            break;
                        }
                    case "stretch":
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                            break;
                        }

                }
            }
            // The same default applies vertically: an empty or unknown value leaves the label
            // centered.
            VerticalAlignment = System.Windows.VerticalAlignment.Center;
            if (!string.IsNullOrEmpty(definition.VerticalAlignment))
            {
                switch (definition.VerticalAlignment.ToLower())
                {
                    case "center":
                        {
                            VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            break;
                        }
                    case "bottom":
                        {
                            VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                            break;
                        }
                    case "top":
                        {
                            VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            break;
                        }
                    case "stretch":
                        {
                            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                            break;
                        }

                }
            }

            if (!string.IsNullOrWhiteSpace(definition.Margin))
            {
                // Exactly four comma-separated numbers are expected, in left, top, right, bottom
                // order, for example "2,4,2,4". They are parsed with the current culture. With no
                // margin given, the label gets 3 on the left and 1 on the right.
                string[] thickness = Definition.Margin.Split(',');
                Margin = new Thickness(Convert.ToDouble(thickness[0]), Convert.ToDouble(thickness[1]), Convert.ToDouble(thickness[2]), Convert.ToDouble(thickness[3]));
            }
            else
            {
                Margin = new Thickness(3, 0, 1, 0);

            }

            if (!string.IsNullOrEmpty(Definition.Background))
            {
                // BrushConverter accepts color names or hex values such as "#FF0000". A string it
                // cannot read makes ConvertFrom throw.
                BrushConverter bc = new BrushConverter();
                Brush brush = (Brush)bc.ConvertFrom(Definition.Background);
                this.Background = brush;
            }

            if (Device != null && Device.ResourceProvider != null)
            {
                // Each call to Initialize adds one more handler, so ApplyLabels runs once per call
                // when the language changes. Each Dispose removes only one of them.
                Device.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
            }
        }
        /// <summary>
        /// Event Handler Called When Culture Of Application Changed
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabels();
        }

        /// <summary>
        /// Set the text for the given label.
        /// </summary>
        /// <param name="text">text displayed in the label</param>
        public void SetLabelText(string text)
        {
            // Invoke runs the assignment on the UI thread and blocks the caller until it is done.
            // The next ApplyLabels, for example on a language change, replaces this text with the
            // localized label.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Text = text;
            }));
        }


        /// <summary>
        /// Removes staticTextBlock Control Attaches To Device
        /// </summary>
        public void Close()
        {
            // Device must still be set. After Dispose it is null and this call throws.
            Device.RemoveControl(this);
        }

        /// <summary>
        /// The culture argument is not used. ApplyLabels takes the language from whatever the
        /// ResourceProvider currently holds.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removing the handler with a new delegate instance works because delegates compare equal
        /// by target and method. The removal has to happen before Device is cleared, and Definition
        /// and Controller are left set.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (Device != null)
                {
                    if (Device.ResourceProvider != null)
                    {
                        Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                    }
                    Device = null;
                }

                if (Container != null)
                {
                    Container = null;
                }
            }
        }
    }
}

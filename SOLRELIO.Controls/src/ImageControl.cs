/*
 * Displays a WPF image that is configured from an ImageDefinition. Initialize loads the bitmap
 * from a relative URI, stores the definition in a bindable property, applies margin, size and
 * alignment, and makes the control its own DataContext. SetImage, Enabled and Visible can be
 * called from any thread because they marshal their work onto the control's dispatcher. Close
 * needs Device to be set. Dispose only clears the references to the definitions, device and
 * controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Localization;
using System.Windows.Threading;

namespace SOLRELIO.Controls
{
    public class ImageControl : Image, IControl, IDisposable, ILocalizable
    {
        #region Dependency Properties

        /// <summary>
        /// Kept as a dependency property so that bindings resolved through DataContext are told
        /// when the current definition changes.
        /// </summary>
        public static readonly DependencyProperty CurrentStateDefinitionProperty =
            DependencyProperty.Register("CurrentStateDefinition", typeof(ImageDefinition), typeof(ImageControl),
            new UIPropertyMetadata());

        #endregion


        /// <summary>
        /// Enabled only stores this flag. Nothing in this class applies it to the image's
        /// IsEnabled.
        /// </summary>
        public bool _Enabled;
        public bool _Visible;

        public ImageControl()
        {

        }

        #region IControl Members
        /// <summary>
        /// Gets or sets the control's definition.
        /// </summary>
        /// <value>The control's definition.</value>
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IDevice Device { get; set; }
        public ImageDefinition CurrentStateDefinition
        {
            get { return (ImageDefinition)GetValue(CurrentStateDefinitionProperty); }
            set { SetValue(CurrentStateDefinitionProperty, value); }
        }

        /// <summary>
        /// Initialize must run after Definition is set. A missing definition, or one that is not an
        /// ImageDefinition, leaves the control untouched.
        /// </summary>
        public void Initialize()
        {
            var definition = Definition as ImageDefinition;

            if (definition == null)
            {
                return;
            }

            // The image path is always read as a relative URI, so an absolute path or a null path
            // makes the Uri constructor throw.
            Source = GetImageSource(definition.ImageSource);
            CurrentStateDefinition = definition;

            if (!String.IsNullOrWhiteSpace(definition.Margin))
            {
                // One, two or four comma-separated values are expected, in left, top, right,
                // bottom order, and are parsed with the current culture. For example, "5" gives
                // 5,5,5,5 and "5,10" gives left 5, top 10, right 5, bottom 10.
                string[] thickness = definition.Margin.Split(',');
                if (thickness.Length == 1)
                {
                    thickness = new[] { thickness[0], thickness[0], thickness[0], thickness[0] };
                }
                else if (thickness.Length == 2)
                {
                    thickness = new[] { thickness[0], thickness[1], thickness[0], thickness[1] };
                }
                Margin = new Thickness(Convert.ToDouble(thickness[0]), Convert.ToDouble(thickness[1]), Convert.ToDouble(thickness[2]), Convert.ToDouble(thickness[3]));
            }
            // A value of -1 means no size is set here, so the image keeps its automatic height or
            // width.
            if (definition.Height != -1)
            {
                definition.Height = definition.Height;
                this.Height = definition.Height;
            }
            if (definition.Width != -1)
            {
                definition.Width = definition.Width;
                this.Width = definition.Width;
            }

            // Alignment names are lower-cased, so "Top" and "TOP" both match. An unknown name
            // leaves the current alignment as it is.
            if (!String.IsNullOrEmpty(definition.VerticalAlignment))
            {
                SetVerticalAlignment(definition.VerticalAlignment.ToLower());
            }

            if (!String.IsNullOrEmpty(definition.HorizontalAlignment))
            {
                SetHorizontalAlignment(definition.HorizontalAlignment.ToLower());
            }
            // Makes bindings inside this control resolve against its own properties, such as
            // CurrentStateDefinition.
            this.DataContext = this;
        }


        private void SetHorizontalAlignment(string hAlignment)
        {
            switch (hAlignment)
            {
                case "left":
                    {
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    }
                case "right":
                    {
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

                        break;
                    }
                case "center":
                    {
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                        break;
                    }

                case "stretch":
                    {
                        this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                        break;
                    }

            }
        }

        private void SetVerticalAlignment(string vAlignment)
        {
            switch (vAlignment)
            {
                case "top":
                    {
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                        break;
                    }
                case "bottom":
                    {
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;

                        break;
                    }

                case "center":
                    {
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                        break;
                    }
                case "stretch":
                    {
                        this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                        break;
                    }

            }
        }

        private delegate void SetImageSourceDelegate(BitmapImage image);

        /// <summary>
        /// Called from a worker thread, this method calls itself again through the dispatcher and
        /// waits until the image has been set on the UI thread. A failed assignment is tried once
        /// more and is then ignored.
        /// </summary>
        public void SetImage(BitmapImage image)
        {
            if (this.Dispatcher.CheckAccess())
            {
                try
                {
                    Source = image;
                }
                catch (Exception)
                {
                    try
                    {
                        Source = image;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetImageSourceDelegate(SetImage), image);

            }
        }

        /// <summary>
        /// UriSource has to be set between BeginInit and EndInit. The bitmap takes its source from
        /// the URI when EndInit is called.
        /// </summary>
        private ImageSource GetImageSource(String imageSource)
        {
            var img = new BitmapImage();
            img.BeginInit();
            img.UriSource = new Uri(imageSource, UriKind.Relative);
            img.EndInit();
            return img;
        }
        public bool Enabled
        {
            get { return _Enabled; }
            // The flag is written on the UI thread, and a caller on another thread waits for that
            // write to finish.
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
                // The flag is updated at once on the calling thread, and the Visibility change is
                // sent to the UI thread. False collapses the image, so it takes no layout space.
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }));
                    return;
                }
                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Removes the image control Attached To Device.
        /// </summary>
        public void Close()
        {
            // Device must still be set. After Dispose it is null and this call throws.
            Device.RemoveControl(this);
        }
        #region ILocalizable Members

        /// <summary>
        /// Called whenever the culture changes.
        /// </summary>
        public void OnCultureChanged(string culture)
        {

        }

        #endregion
        /// <summary>
        /// Method Release All Resources Reserved For This Class
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        ///  Release All Resources Reserved For This Class
        /// </summary>
        /// <param name="disposable"></param>
        public virtual void Dispose(bool disposable)
        {
            // Only references are cleared here, and the loaded image Source stays in place.
            // Clearing CurrentStateDefinition goes through SetValue, so Dispose has to run on the
            // control's UI thread.
            if (disposable)
            {
                if (Definition != null)
                {
                    Definition = null;
                }

                if (CurrentStateDefinition != null)
                {
                    CurrentStateDefinition = null;

                }
                if (Device != null)
                {

                    Device = null;
                }

                if (Controller != null)
                {
                    Controller = null;
                }
            }
        }
    }
}

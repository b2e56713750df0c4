/*
 * Displays one image picked from configuration by a status string. Initialize binds the control's
 * data item, subscribes to its changes and applies size, margin and alignment from the
 * ImageStateDefinition. Each change passes the device value's string form to SetStatus, which
 * loads the matching child's image on the UI thread and stores that child's navigation event in
 * Tag. Close removes the subscription.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.ComponentModel;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Shows one image chosen from its configured ImageDefinition children by matching the data
    /// item's current value, or the state the screens' code sets (IStatusControl).
    /// </summary>
    public class ImageStateControl : DataControl, IStatusControl
    { 
        /// <summary>
        /// Uniform stretch keeps the image's aspect ratio within the space it is given.
        /// </summary>
        public Image Icon = new Image();
        public ImageStateControl()
        {
            Icon.Stretch=Stretch.Uniform;
            Content = Icon;
        
        }

        /// <summary>
        /// Returns a plain ControlDefinition with the shared fields only; image children, size,
        /// margin and alignment are not included.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition cd = new ControlDefinition();
            cd.Name = ControlName;
            cd.Label = ControlLabel;
            cd.Enabled = Enabled;
            cd.Visible = Visible;
            cd.IncludeIf = IncludeIf;
            return cd;
        }

        /// <summary>
        /// Left empty: the shown image changes only through SetStatus.
        /// </summary>
        protected override void ApplyControlState()
        {

        }

        
        public override void Initialize()
        {
            // The data item is set before base.Initialize. Without one, the method returns before
            // subscribing or applying any layout setting, and the image stays empty unless
            // SetStatus is called directly.
            SetDataItem(Definition.DataItem);
            base.Initialize();
            if (DataItem == null)
                return;
            DataItem.PropertyChanged += DataItem_PropertyChanged;

            // A null Type returns after the subscription is made, so status updates still change
            // the image while size, margin and alignment are not applied.
            ImageStateDefinition Config = Definition as ImageStateDefinition;
            if (Config.Type == null)
                return;
            // -1 means no size is set, so the image sizes itself.
            if (Config.Height != -1)
            {
                Icon.Height = Config.Height;
            }
            if (Config.Width != -1)
            {
                Icon.Width = Config.Width;
            }

            // Four comma-separated values for left, top, right and bottom; fewer than four parts
            // throws.
            if (!string.IsNullOrWhiteSpace(Config.Margin))
            {
                string[] margins = Config.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Icon.Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }
            // Lower-casing lets "Top" or "TOP" match; a value the switch does not list keeps the
            // default alignment.
            if (!String.IsNullOrEmpty(Config.VerticalAlignment))
            {
                SetVerticalAlignment(Config.VerticalAlignment.ToLower());
            }
            if (!String.IsNullOrEmpty(Config.HorizontalAlignment))
            {
                SetHorizontalAlignment(Config.HorizontalAlignment.ToLower());
            }
            // Bindings on this control and its content resolve against the control itself.
            DataContext = this;
        }

        protected ImageSource GetImageSource(String fileName)
        {
            // A new BitmapImage is made per call, with its properties set between BeginInit and
            // EndInit; the file name is taken as a relative URI.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.None;
            bitmap.UriSource = new Uri(fileName, UriKind.Relative);
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Close control
        /// </summary>
        public override void Close()
        {
            // Unsubscribing stops the data item from calling into a closed control.
            if (DataItem != null)
                DataItem.PropertyChanged -= DataItem_PropertyChanged;
            base.Close();
        }

        private void SetHorizontalAlignment(string hAlignment)
        {
            // Expects lower-case input; any other string leaves HorizontalAlignment unchanged.
            switch (hAlignment)
            {
                case "left":
                    this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    break;
                case "right":
                    this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    break;
                case "center":
                    this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                case "stretch":
                    this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    break;
            }
        }

        private void SetVerticalAlignment(string vAlignment)
        {
            // Expects lower-case input; any other string leaves VerticalAlignment unchanged.
            switch (vAlignment)
            {
                case "top":
                    this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    break;
                case "bottom":
                    this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    break;
                case "center":
                    this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    break;
                case "stretch":
                    this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    break;
            }
        }


        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
        }

        /// <summary>
        /// Runs on the data item's thread; shows the state named by the value's string form.
        /// </summary>
        public virtual void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null device value keeps the current image.
            if (DataItem == null || DataItem.DeviceValue == null)
                return;
            SetStatus(DataItem.DeviceValue.ToString());
        }

        /// <summary>
        /// Changes to the image are sent to the UI thread. Each child whose Value equals the status
        /// sets the image and Tag; if several match, the last one wins.
        /// </summary>
        public void SetStatus(string status)
        {
            ImageStateDefinition Config = Definition as ImageStateDefinition;
            // Returns silently when the definition is not an ImageStateDefinition.
            if (Config == null)
                return;
            foreach (IConfigurationElement item in Config.Children)
            {
                // Direct cast: a child of another type throws, so the null check only catches null
                // entries.
                ImageDefinition ctlConfig = (ImageDefinition)item;
                if (ctlConfig != null)
                {
                    if (!String.IsNullOrEmpty(ctlConfig.Value))
                    {
                        // Exact, case-sensitive match. Example: a bool device value of true gives
                        // "True", which matches a child Value of "True" but not "true". A status
                        // with no match keeps the previous image, and children with an empty Value
                        // never match.
                        if (status == ctlConfig.Value)
                        {
                            if (this.Dispatcher.CheckAccess())
                            {
                                // A matching child with no ImageSource changes neither the image
                                // nor Tag.
                                if (!String.IsNullOrEmpty(ctlConfig.ImageSource))
                                {
                                    Icon.Source = GetImageSource(ctlConfig.ImageSource);
                                    this.Tag = ctlConfig.NavigationEvent;
                                }
                            }
                            else
                            {
                                // Invoke runs synchronously, so the data item's thread waits until
                                // the UI thread has set the image.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (!String.IsNullOrEmpty(ctlConfig.ImageSource))
                                    {
                                        Icon.Source = GetImageSource(ctlConfig.ImageSource);
                                        this.Tag = ctlConfig.NavigationEvent;
                                    }
                                }));
                            }

                        }
                    }
                }
            }
        }
    }
}

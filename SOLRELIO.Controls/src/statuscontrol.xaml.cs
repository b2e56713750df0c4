/*
 * Shows a small icon for an IO status: error, modified, loaded and read each show an icon, and OK
 * hides it. Icons come from the package given to Initialize when it holds a file of the matching
 * name, otherwise from the application's pack resources. Once the control is collapsed, SetStatus
 * leaves it untouched.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using SOLRELIO.Core;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for StatusControl
    /// </summary>
    public partial class StatusControl : UserControl, IDisposable
    {
        private IDPIPackage _Package;

        public StatusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the package whose icon files (Error.ico, Edit.ico, onload.ico, onread.ico) SetStatus shows.
        /// </summary>
        public void Initialize(IDPIPackage package)
        {
            _Package = package;
        }

        public void SetStatus(IOStatus status)
        {
            // Collapsed acts as switched off: SetStatus itself only ever sets Visible or Hidden,
            // so a collapsed control stays collapsed until other code changes it.
            if (this.Visibility == Visibility.Collapsed)
            {
                return;
            }

            // Status values not listed below leave visibility and icon as they are.
            switch (status)
            {
                case IOStatus.Error:
                    this.Visibility = Visibility.Visible;
                    // Pack URIs resolve against the SOLRELIO.DTM assembly, so these icons must be
                    // built there as resources.
                    SetImageSource("pack://application:,,,/SOLRELIO.DTM;component/Images/Error.ico");
                    break;
                case IOStatus.Modified:
                    this.Visibility = Visibility.Visible;
                    SetImageSource("pack://application:,,,/SOLRELIO.DTM;component/Images/Edit.ico");
                    break;
                case IOStatus.Ok:
                    // Hidden, unlike Collapsed, keeps the layout space, so neighbouring controls
                    // do not shift, and later status updates are still applied.
                    this.Visibility = Visibility.Hidden;
                    break;
                case IOStatus.Loaded:
                    this.Visibility = Visibility.Visible;
                    SetImageSource("pack://application:,,,/SOLRELIO.DTM;component/Images/onload.ico");
                    break;
                case IOStatus.Read:
                    this.Visibility = Visibility.Visible;
                    SetImageSource("pack://application:,,,/SOLRELIO.DTM;component/Images/onread.ico");
                    break;
            }
        }

        private void SetImageSource(string fileName)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Caching stays off when the image is loaded from the pack URI.
            image.CacheOption = BitmapCacheOption.None;
            // With a package, the icon is the package's file of that name, read while loading.
            Stream stream = _Package == null ? null : _Package.GetFileStream(Path.GetFileName(fileName));
            if (stream != null)
            {
                // OnLoad decodes the whole stream during EndInit, so the image no longer needs the
                // stream afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
            }
            else
            {
                image.UriSource = new Uri(fileName);
            }
            image.EndInit();
            // Freezing makes the image read-only and usable from any thread.
            image.Freeze();
            StatusImage.Source = image;
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Only the reference to the package is dropped; the package itself is not disposed
                // here.
                StatusImage.Source = null;
                _Package = null;
            }
        }
        #endregion
    }
}

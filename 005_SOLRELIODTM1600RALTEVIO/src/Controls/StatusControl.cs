using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SOLRELIO.Core;

namespace SOLRELIO.DTM1600RALTEVIO.Controls
{
    /// <summary>
    /// The status icon beside a 1600E data control (IPTextNewBox): it shows the icon of the control's I/O status,
    /// read by file name from the DTM's package given to Initialize (Error.ico, Edit.ico for a modified value,
    /// onload.ico, onread.ico), and hides itself for Ok. Once collapsed it ignores every status.
    /// </summary>
    public class StatusControl : UserControl, IDisposable
    {
        private readonly Image _StatusImage = new Image();
        private IDPIPackage _Package;
        protected NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();

        public StatusControl()
        {
            Content = _StatusImage;
        }

        public void Initialize(IDPIPackage package)
        {
            _Package = package;
        }

        public void SetStatus(IOStatus status)
        {
            if (Visibility == Visibility.Collapsed)
            {
                return;
            }

            switch (status)
            {
                case IOStatus.Error:
                    Visibility = Visibility.Visible;
                    SetImageSource("Error.ico");
                    break;
                case IOStatus.Modified:
                    Visibility = Visibility.Visible;
                    SetImageSource("Edit.ico");
                    break;
                case IOStatus.Ok:
                    Visibility = Visibility.Hidden;
                    break;
                case IOStatus.Loaded:
                    Visibility = Visibility.Visible;
                    SetImageSource("onload.ico");
                    break;
                case IOStatus.Read:
                    Visibility = Visibility.Visible;
                    SetImageSource("onread.ico");
                    break;
            }
        }

        private void SetImageSource(string fileName)
        {
            Stream stream = _Package == null ? null : _Package.GetFileStream(fileName);
            if (stream == null)
            {
                _Log.Error(string.Format("StatusControl::SetImageSource: no package file {0}", fileName));
                return;
            }
            BitmapFrame image = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            image.Freeze();
            _StatusImage.Source = image;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                _StatusImage.Source = null;
                _Package = null;
            }
        }
    }
}

/*
 * A file-path picker made of a text box from the control template and a browse button that opens a
 * Windows Forms file dialog. The chosen or typed path is kept in the public FilePath field, which
 * both the dialog handler and the text box's TextChanged handler update. Initialize localizes the
 * definition's label in place and makes the definition the data context. The enablement and
 * visibility setters marshal to the UI thread.
 */
namespace SOLRELIO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Common;
    using SOLRELIO.Network;
    using SOLRELIO.Data;
    using WinForms = System.Windows.Forms;




    public partial class FileOpenControl : UserControl, IControl, IControlEx
    {

        public bool _Enabled = false;
        public bool _Visible = false;
        public IDPIContainer Container { get; set; }
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IDevice Device { get; set; }
        private TextBox _TextBox;
        /// <summary>
        /// Holds the current path, written by browsing and by every edit in the text box, and empty
        /// until either happens.
        /// </summary>
        public string FilePath = string.Empty;

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                if (!this.Dispatcher.CheckAccess())
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this._Enabled = value;
                        this.IsEnabled = value;
                    }));
                else
                {
                    this._Enabled = value;
                    this.IsEnabled = value;
                }

            }
        }


        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                if (!this.Dispatcher.CheckAccess())
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }));
                else
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }




        public FileOpenControl()
        {
            InitializeComponent();

        }
        public void Initialize()
        {
            // Overwrites the label key with its localized text, so running Initialize a second
            // time would look up the already localized string.
            this.Definition.Label = Controller.ResourceProvider.GetString(this.Definition.Label);
            this.Content = this.Definition.Name;
            this.IsEnabled = this.Definition.Enabled;
            // Bindings in the template resolve against the definition rather than against this
            // control.
            this.DataContext = Definition;

        }

        public void Close()
        {
            Device.RemoveControl(this);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Needs a TextBox named FilePath in the template; without one _TextBox is null and the
            // subscription throws.
            _TextBox = this.GetTemplateChild("FilePath") as TextBox;
            _TextBox.TextChanged += new TextChangedEventHandler(_TextBox_TextChanged);
        }
        private void SOLRELIOBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            WinForms.OpenFileDialog fileOpen = new WinForms.OpenFileDialog();

            // Each description|pattern pair makes one entry, giving three choices, the first
            // covering the three configuration extensions.
            fileOpen.Filter = "Configuration file (*.MODBUS,*.HART,*.CFG)|*.MODBUS;*.HART;*.CFG | Text files (*.txt)|*.txt|All files (*.*)|*.*";
            fileOpen.InitialDirectory = WinForms.Application.StartupPath;
            if (fileOpen.ShowDialog() == WinForms.DialogResult.OK)
            {
                if (fileOpen.CheckFileExists)
                {
                    FilePath = fileOpen.FileName.ToString();
                    // Setting Text also raises TextChanged, which writes the same value back into
                    // FilePath.
                    _TextBox.Text = FilePath;
                }
            }

            // Runs whether or not a file was chosen, resetting the process working directory,
            // which the dialog may change while the user browses.
            System.IO.Directory.SetCurrentDirectory(Device.Package.ApplicationPath);
        

        }
        private void _TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            FilePath = textBox.Text;
        }

        public void OnCultureChanged(string culture)
        {

        }


        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Only the Device reference is released here.
                if (Device != null)
                {
                   
                    Device = null;
                }
            }
        }
        #endregion IDisposable
    }
}

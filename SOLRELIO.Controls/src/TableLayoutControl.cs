/*
 * A DataGrid that builds a fixed table from a TableLayoutDefinition. Initialize applies size,
 * margin and alignment, then BuildLayout registers the control with its Device and creates
 * template columns from the Header element and rows of created controls from the Body element.
 * Each row is a collection of UIElements, and each column's cell template binds to one index in
 * it, so cells are matched to columns by position. Rows are gathered in CustomRows, which becomes
 * ItemsSource only when there is at least one. Dispose releases ControlList, the items source and
 * the device registration.
 */
using System;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System.Collections.ObjectModel;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Core;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Input;

namespace SOLRELIO.Controls
{
    public partial class TableLayoutControl : DataGrid, IControl, IDisposable, IContainerControl, IControlEx, SOLRELIO.Localization.ILocalizable
    {
        #region IControl Members

        #region ValueAssignment

        /// <summary>
        /// Once true, OnRowLoad returns at once; it is set when the first row loads.
        /// </summary>
        private bool _ValueAssigned = false;
        
        #endregion

        /// <summary>
        /// XAML for a read-only template column whose cell shows item[ArrayIndex]. ReadTemplate
        /// replaces ArrayIndex with a column index, so index 2 gives {Binding [2]}, the third
        /// element of the row collection.
        /// </summary>
        public static string DataColTemplateString=@"<DataGridTemplateColumn xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" IsReadOnly=""True"">
                <DataGridTemplateColumn.CellTemplate>
                    <DataTemplate>
                        <ContentControl Content=""{Binding [ArrayIndex]}"" VerticalAlignment=""Center"" VerticalContentAlignment=""Center""/>
                    </DataTemplate>
                </DataGridTemplateColumn.CellTemplate>
                </DataGridTemplateColumn>
            ";
        

        public SOLRELIO.UI.IDPIContainer Container { get; set; }
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public SOLRELIO.Network.IDevice Device { get; set; }
        public SOLRELIO.UI.ControlCollection ControlList { get; set; }

        public bool _Enabled = false;
        /// <summary>
        /// Only stores the flag, switching to the UI thread when set from another thread; it does
        /// not change IsEnabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke((Action)(() => { _Enabled = value; }));
                    return;
                }
                _Enabled = value;
            }
        }
        #region UI
        public bool _Visible = false;
        /// <summary>
        /// Each inner collection is one table row of created controls; AddRow fills it and
        /// Initialize hands it to ItemsSource.
        /// </summary>
        private ObservableCollection<ObservableCollection<UIElement>> CustomRows = new ObservableCollection<ObservableCollection<UIElement>>();
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                // _Visible is written on the calling thread, while Visibility is set on the
                // dispatcher thread; false collapses the grid so it takes no layout space.
                _Visible = value;
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke((Action)(() => {Visibility = value? Visibility.Visible : Visibility.Collapsed; }));
                    return;
                }
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        #endregion

        #region Constructor
        public TableLayoutControl()
        {
            InitializeComponent();
            ControlList = new ControlCollection();
        }
        #endregion

        #region Implementation

        #region IControl Members   

        /// <summary>
        /// Does nothing when passed false.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }
                // Detaching the ItemsSource set in Initialize empties Items; rows are only ever
                // given through ItemsSource.
                this.ItemsSource = null;

                if (Device != null)
                {
                    Device.RemoveControl(this);
                    Device = null;
                }
                Controller = null;
                Container = null;
                Definition = null;
            }
        }

        #endregion

        public void Initialize()
        {
            // Only a TableLayoutDefinition is handled; any other definition, or null, leaves the
            // grid untouched.
            var config = Definition as TableLayoutDefinition;
            if (config == null)
                return;
            // Zero or negative sizes keep the DataGrid's own sizing.
            if (config.Width > 0)
                this.Width = config.Width;
            if (config.Height > 0)
                this.Height = config.Height;

            if (!string.IsNullOrWhiteSpace(config.Margin))
            {
                // Margin is four comma-separated numbers, left, top, right, bottom; fewer than
                // four parts throws.
                string[] margins = config.Margin.Split(new Char[] { ',', });
                this.Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }

            if (!string.IsNullOrEmpty(config.VerticalAlignment))
            {
                // Values are lowered first, so "Center" and "center" both match; unknown values
                // are ignored.
                SetVerticalAlignment(config.VerticalAlignment.ToLower());
            }

            if (!string.IsNullOrEmpty(config.HorizontalAlignment))
            {
                SetHorizontalAlignment(config.HorizontalAlignment.ToLower());
                
            }

            // Must run before the ItemsSource check below, because BuildLayout is what fills
            // CustomRows.
            BuildLayout(config);
            // Resizing and reordering both follow the single CanUserReorderColumns setting.
            CanUserResizeColumns = CanUserReorderColumns = config.CanUserReorderColumns;



            // With no rows built, ItemsSource stays unset.
            if (CustomRows != null && CustomRows.Count > 0)
            {
                ItemsSource = CustomRows;
            }
            IsEnabled = config.Enabled;
            
        }

        /// <summary>
        /// Expects a lowercase value; anything else keeps the current alignment.
        /// </summary>
        private void SetHorizontalAlignment(string hAlignment)
        {
            switch (hAlignment)
            {
                case "left":
                    HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case "right":
                    HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case "center":
                    HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case "stretch":
                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    break;
            }
        }

        private void SetVerticalAlignment(string vAlignment)
        {
            switch (vAlignment)
            {
                case "top":
                    VerticalAlignment = VerticalAlignment.Top;
                    break;
                case "bottom":
                    VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                case "center":
                    VerticalAlignment = VerticalAlignment.Center;
                    break;
                case "stretch":
                    VerticalAlignment = VerticalAlignment.Stretch;
                    break;
            }
        }

        /// <summary>
        /// Device must be set. Header and Body are cast with as, so an element that is missing or
        /// of another type leaves header or body null and its foreach throws
        /// NullReferenceException.
        /// </summary>
        private void BuildLayout(TableLayoutDefinition layout)
        {
            // Counts only TableColumnDefinition children, so other header children don't shift the
            // index; the first column definition binds to element [0] of each row.
            int colIndex = 0;
            //Subscribe the all the parameters which is in rule.

            Device.RegisterControlWithRule(this);
            var header = layout.GetElement("Header") as TableHeaderDefinition;
            //Add columns
            foreach (ControlDefinition columnDefinition in header.Children)
            {
                if (columnDefinition as TableColumnDefinition != null)
                {
                    AddColumn(columnDefinition as TableColumnDefinition, colIndex);
                    colIndex++;
                }
            }

            var body = layout.GetElement("Body") as TableBodyDefinition;
            //Add Rows
            foreach (ControlDefinition rowDefinition in body.Children)
            {
                if (rowDefinition as TableRowDefinition != null)
                {
                    AddRow(rowDefinition as TableRowDefinition);
                }
            }
        }

        /// <summary>
        /// Adds one template column per child definition, all bound to the same columnIndex. Unless
        /// NoTitle is set, the control created from the child becomes the header.
        /// </summary>
        private void AddColumn(TableColumnDefinition tableColumnDefinition, int columnIndex)
        {
            foreach (ControlDefinition colDef in tableColumnDefinition.Children)
            {
                // ReadTemplate parses a new column each time, so every child gets its own
                // instance.
                var datacol = ReadTemplate(columnIndex);
                if (datacol != null)
                {
                    // A child whose control can't be created adds no column.
                    var control = Device.ControlFactory.CreateControl(Controller, this, colDef);
                    if (control != null)
                    {
                        if (!tableColumnDefinition.NoTitle)
                        {
                            datacol.Header = control;
                        }
                        // Star widths share the leftover space by weight, so widths 1 and 2 give
                        // one third and two thirds. Otherwise Width is in pixels, and -1, even for
                        // a star column, gives 150.
                        if (tableColumnDefinition.WidthType == "star" && tableColumnDefinition.Width != -1)
                        {
                            datacol.Width = new DataGridLength(tableColumnDefinition.Width, DataGridLengthUnitType.Star);
                        }
                        else
                        {                            
                            datacol.Width = tableColumnDefinition.Width != -1 ? tableColumnDefinition.Width : datacol.Width = 150.0;
                        }
                        datacol.IsReadOnly = true;
                        if (!string.IsNullOrEmpty(tableColumnDefinition.Style))
                            datacol.CellStyle = Application.Current.FindResource(tableColumnDefinition.Style) as Style;

                        Columns.Add(datacol);
                    }
                }
            }
        }

       /// <summary>
       /// Flattens the controls of all cells, in order, into one row collection. When each cell
       /// holds one control, cell i becomes element i and shows in the column bound to [i]; a cell
       /// with none or several shifts the later indices. Every child is cast to
       /// TableColumnDefinition, so any other type throws InvalidCastException.
       /// </summary>
       private void AddRow(TableRowDefinition dataGridRowDefinition)
        {
            var xmlRow = new ObservableCollection<UIElement>();
            foreach (TableColumnDefinition cell in dataGridRowDefinition.Children)
            {
                foreach (ControlDefinition controlDefinition in cell.Children)
                {
                    var control = Device.ControlFactory.CreateControl(Controller, this, controlDefinition) as UIElement;
                    if (control != null)
                    {
                        xmlRow.Add(control);
                    }
                }
            }

            // Rows where no control could be created are not added.
            if (xmlRow != null && xmlRow.Count > 0)
            {
                CustomRows.Add(xmlRow);
            }
        }

        private DataGridTemplateColumn ReadTemplate(int columnIndex)
        {
            DataGridTemplateColumn returnDataGridTemplateColumn;
            // The index is substituted as text into the XAML before it is parsed.
            string xaml = DataColTemplateString.Replace("ArrayIndex", columnIndex.ToString());
            System.IO.StringReader stringReader = new System.IO.StringReader(xaml);
            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);
            returnDataGridTemplateColumn = XamlReader.Load(xmlReader) as DataGridTemplateColumn;
            return returnDataGridTemplateColumn;
        }

        #region IContainerControl Members

     

        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because Dispose(true) has already released everything.
            GC.SuppressFinalize(this);
        }
        public void Close()
        {
            // Only unregisters from the Device; the child controls and ItemsSource stay in place.
            Device.RemoveControl(this);
        }

        public void OnCultureChanged(string culture)
        {
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Runs only for the first row that loads. The loop sets that row's height once per
        /// ControlList entry, so the last entry wins: its Definition.Height if that is not -1,
        /// otherwise a fixed 25 for height, minimum and maximum. With an empty ControlList the row
        /// keeps its size, but the flag is still set.
        /// </summary>
        private void OnRowLoad(object sender, DataGridRowEventArgs e)
        {
            if (_ValueAssigned)
                return;

            foreach (var control in ControlList)
            {
                if (control != null && control.Definition != null && control.Definition.Height != -1)
                    e.Row.Height = control.Definition.Height;
                else
                    e.Row.MinHeight = e.Row.Height = e.Row.MaxHeight = 25;
            }
            _ValueAssigned = true;
        }

        private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Handling the preview keeps the grid's own scrolling from consuming the wheel; the
            // new MouseWheel event raised from this control then bubbles up to its ancestors.
            e.Handled = true;
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            RaiseEvent(eventArg);
        }

        #endregion
    }
}

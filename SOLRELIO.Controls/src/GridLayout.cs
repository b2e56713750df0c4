using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.UI;
using Binding = System.Windows.Data.Binding;
using GridLength = System.Windows.GridLength;
using GridUnitType = System.Windows.GridUnitType;
using RowDefinition = System.Windows.Controls.RowDefinition;

namespace SOLRELIO.Controls
{
    public class GridLayout : Grid, IControl, IContainerControl, IControlEx
    {
        #region Accessors

        public IDPIContainer Container { get; set; }

        public ControlDefinition Definition { get; set; }

        public IWidgetController Controller { get; set; }

        public IDevice Device { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether control is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;

                // The value is stored before marshalling, so the getter returns the new value even
                // while the UI update is still pending.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new System.Action(() => IsEnabled = value));
                }
                else
                {
                    IsEnabled = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the control is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if control is visible; otherwise, <c>false</c>.
        /// </value>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;

                // Make sure this is being invoked on the controls thread
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new System.Action(() => Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed));
                }
                else
                {
                    Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region Promoted - IControlEx

        #region Variables

        public bool _Enabled = true;
        public bool _Visible = true;
        public ControlCollection ControlList { get; set; }
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridLayout"/> class.
        /// </summary>
        public GridLayout()
        {
            ControlList = new ControlCollection();
        }

        #endregion

        #endregion

        #region Promoted - IControl

        /// <summary>
        /// Initializes the control.  Called from UI when finished loading.
        /// </summary>
        public void Initialize()
        {
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                var parts = Definition.Margin.Split(',');
                Margin = new Thickness()
                {
                    Left = Convert.ToDouble(parts[0]),
                    Top = Convert.ToDouble(parts[1]),
                    Right = Convert.ToDouble(parts[2]),
                    Bottom = Convert.ToDouble(parts[3])
                };
            }

            // Take the supplied GridDefinition and build the layout.
            BuildLayout(Definition as GridDefinition);

            // Tab Navigation
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Local);

            // This sets IsEnabled directly and leaves _Enabled unchanged, so the Enabled getter
            // can disagree with the control.
            this.IsEnabled = Definition.Enabled;

        }

        /// <summary>
        /// Builds the layout.
        /// </summary>
        /// <param name="gridDefinition">The grid definition.</param>
        private void BuildLayout(GridDefinition gridDefinition)
        {
            // Definition must be a GridDefinition. If the cast gives null, this call still runs
            // and the first use of gridDefinition throws.
            Device.RegisterControlWithRule(this);

            for (int i = 0; i < gridDefinition.ColumnCount; i++)
            {
                var newColumn = new ColumnDefinition();

                // A Width of -1 splits the width evenly into star columns. Any other value gives
                // fixed 20-pixel columns, whatever the Width value is.
                if (gridDefinition.Width == -1)
                {
                    newColumn.Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    newColumn.Width = new GridLength(20, GridUnitType.Pixel);
                }
                ColumnDefinitions.Add(newColumn);
            }


            var defaultRow = new RowDefinition();
            defaultRow.Height = new GridLength(1, GridUnitType.Auto);
            RowDefinitions.Add(defaultRow);

            int currentRow = 0;
            int currentColumn = 0;


            // Children are placed left to right in the current row. IsLast closes the row and adds
            // a new Auto row. Columns are not checked against ColumnCount, so extra children go
            // into the last column.
            foreach (var child in gridDefinition.Children)
            {
                var definition = (ControlDefinition)child;


                // A child that does not create a UIElement comes back as null, and the
                // Children.Add below throws for null.
                var element = Device.ControlFactory.CreateControl(Controller, this, definition) as UIElement;

                // Prepend will create empty cells before the control for the specified number of columns
                if (definition.Prepend > 0)
                {
                    // The filler TextBlock is positioned but never added to Children, so it only
                    // moves the column counter forward. For example, Prepend 2 moves a child from
                    // column 0 to column 2.
                    var prependControl = new TextBlock();
                    SetColumn(prependControl, currentColumn);
                    SetRow(prependControl, currentRow);
                    SetColumnSpan(prependControl, definition.Prepend);

                    currentColumn += definition.Prepend;


                }
                SetColumn(element, currentColumn);
                SetRow(element, currentRow);

                // A Span of 0 would let the next child take the same cell.
                SetColumnSpan(element, definition.Span);

                Children.Add(element);
                currentColumn += definition.Span;

                // Append will create empty cells after specified value of columns
                if (definition.Append > 0)
                {
                    var appendControl = new TextBlock();
                    SetColumn(appendControl, currentColumn);
                    SetRow(appendControl, currentRow);
                    SetColumnSpan(appendControl, definition.Append);

                    currentColumn += definition.Append;
                }

                // The trailing Auto row added after the last child stays empty.
                if (definition.IsLast)
                {
                    var newRow = new RowDefinition();
                    newRow.Height = new GridLength(1, GridUnitType.Auto);
                    RowDefinitions.Add(newRow);
                    currentRow++;

                    currentColumn = 0;
                }

            }
        }


        #endregion

        #region IControlEx

        /// <summary>
        /// Adding children at runtime is not supported by this layout.
        /// </summary>
        /// <param name="controlDefinition">The ConfigElement of the child</param>
        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        /// <summary>
        /// Removing children at runtime is not supported by this layout.
        /// </summary>
        /// <param name="name">The Configuration Element Name of the control</param>
        public void RemoveControl(string name)
        {
        }


        /// <summary>
        /// Closes this control.
        /// </summary>
        public void Close()
        {
            Device.RemoveControl(this);
        }


        #region ILocalizable

        public void OnCultureChanged(string culture)
        {

        }
        #endregion

        #region IDisposable Impelmentations

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The ControlList is disposed before the children are cleared, so any child registered
        /// there is disposed before it is taken out of the visual tree.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Dispose all registered child objects
                if (ControlList != null)
                {
                    ControlList.Dispose();
                    ControlList = null;
                }

                Children.Clear();

                if (Device != null)
                {
                    Device.RemoveControl(this);
                    Device = null;
                }

                // Reset handles
                Controller = null;
                Container = null;
                Definition = null;
            }
        }
        #endregion
        #endregion
    }
}

using System.ComponentModel;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.UI;
using System;
using System.Windows.Media;
namespace SOLRELIO.Controls
{
    using System.Windows;
    using SOLRELIO.Data;

    public class ControlDataItem : SOLRELIOBase
    {
        private DataItem _DataItem;
        /// <summary>
        /// This field is public, so assigning it directly bypasses the handler bookkeeping in
        /// UnitDataItem.
        /// </summary>
        public DataItem _UnitDataItem;
        private DataItem _LabelDataItem;
        private string _Label;
        private string _Unit;
        private bool _Checked;
        private Brush _background;
        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>The data item.</value>
        public DataItem DataItem
        {
            get
            {
                return _DataItem;
            }
            // Unlike the other setters, the old item's handler is not removed, so replacing the
            // item keeps the previous one raising Text changes.
            set
            {
                _DataItem = value;
                if (_DataItem != null)
                {
                    // Adding Handler for DataItem
                    _DataItem.PropertyChanged += new PropertyChangedEventHandler(_DataItem_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets the unit data item.
        /// </summary>
        /// <value>The unit data item.</value>
        public DataItem UnitDataItem
        {
            get
            {
                return _UnitDataItem;
            }
            set
            {
                // The old handler is detached before replacing, so the previous item no longer
                // updates Unit.
                if (_UnitDataItem != null)
                {
                    try
                    {
                        _UnitDataItem.PropertyChanged -= new PropertyChangedEventHandler(_UnitDataItem_PropertyChanged);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Exception Captured", ex);
                    }
                }

                _UnitDataItem = value;
                // Adding Handler for UnitDataItem
                if (_UnitDataItem != null)
                {
                    _UnitDataItem.PropertyChanged += new PropertyChangedEventHandler(_UnitDataItem_PropertyChanged);
                    // Unit is seeded at once when the item already holds a value; otherwise it
                    // waits for the first Value change.
                    if (_UnitDataItem.Value != null)
                    {
                        Unit = _UnitDataItem.Text;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the label data item.
        /// </summary>
        /// <value>The label data item.</value>
        public DataItem LabelDataItem
        {
            get
            {
                return _LabelDataItem;
            }
            set
            {
                // The old handler is detached before replacing. Unlike UnitDataItem, Label is not
                // seeded here and only updates on the next Value change.
                if (_LabelDataItem != null)
                {
                    try
                    {
                        _LabelDataItem.PropertyChanged -= new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Exception Captured", ex);
                    }
                }

                _LabelDataItem = value;
                // Adding Handler for LabelDataItem
                if (_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged += new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                }

            }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>The unit.</value>
        public string Unit
        {
            get
            {
                return _Unit;
            }
            set
            {
                _Unit = value;
                OnPropertyChanged("Unit");

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ControlDataItem" /> is checked.
        /// </summary>
        /// <value><c>true</c> if checked; otherwise, <c>false</c>.</value>
        public bool Checked
        {
            get
            {
                return _Checked;
            }
            set
            {
                _Checked = value;
                OnPropertyChanged("Checked");
            }
        }

        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        /// <value>The background.</value>
        public Brush background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
                OnPropertyChanged("background");
            }
        }

        /// <summary>
        /// Runs the setters with null so no handlers are attached and the fields start empty.
        /// </summary>
        public ControlDataItem()
        {
            UnitDataItem = null;
            DataItem = null;
            LabelDataItem = null;
        }

        /// <summary>
        /// Forwards a Value change as a "Text" notification so bindings on the formatted text
        /// refresh.
        /// </summary>
        void _DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                OnPropertyChanged("Text");
            }
        }
        /// <summary>
        /// Only Value changes matter; the unit shown is the item's Text, not its raw value.
        /// </summary>
        void _UnitDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Delivering Notification to Parent that the value is changed for Unit DataItem
            if (e.PropertyName == "Value")
            {
                DataItem dataItem = sender as DataItem;
                if (dataItem != null)
                {
                    Unit = dataItem.Text;
                }
            }
        }
        void _LabelDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Delivering Notification to Parent that the value is changed for Label DataItem
            if (e.PropertyName == "Value")
            {
                DataItem dataItem = sender as DataItem;
                if (dataItem != null)
                {
                    Label = dataItem.Text;
                }
            }
        }
    }
}

/*
 * Shows a label whose data item follows the current value of an enum data item, plus an optional
 * unit control next to it. Initialize applies an optional margin from the definition and makes the
 * control its own DataContext. On each data change the control acts only when the enum's current
 * value differs from the last one seen. It then points the label at that value's name and fills or
 * clears UnitAssignmentContainer from the label variable's unit.
 */
using System.Windows;
using System.Windows.Controls;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Interaction logic for ContentControler.xaml
    /// </summary>
    public partial class ContentControler : DataControl
    {
        /// <summary>
        /// Last enum value acted on, compared by reference, so the same value arriving again does
        /// not rebuild the label or unit control.
        /// </summary>
        private EnumItem _OldPV;

        public ContentControler()
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
            base.Initialize();

            if (!string.IsNullOrEmpty(Definition.Margin))
            {
                // The definition's margin needs at least four comma-separated numbers in left,
                // top, right, bottom order, for example "4,2,4,2".
                string[] margins = Definition.Margin.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                Margin = new Thickness(System.Convert.ToDouble(margins[0]), 
                                       System.Convert.ToDouble(margins[1]), 
                                       System.Convert.ToDouble(margins[2]), 
                                       System.Convert.ToDouble(margins[3]));
            }

            DataContext = this;
        }

        protected override void DataItemHasChanged()
        {
            EnumDataItem ed = DataItem as EnumDataItem;
            // A null or non-enum item, or one with no current value, leaves the label and unit
            // container as they were.
            if (ed == null || ed.CurrentEnumDataValue == null)
            {
                return;
            }

            if (ed != null && ed.CurrentEnumDataValue != _OldPV)
            {
                // This is recorded before the label checks, so an early return below still stops
                // the same value from being retried.
                _OldPV = ed.CurrentEnumDataValue;
                base.SetLabelDataItem(ed.CurrentEnumDataValue.Name);

                //determine if variable has unit that depends on PV
                if (_LabelDataItem == null || _LabelDataItem.Definition == null)
                {
                    return;
                }

                SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
                items.Add(new SOLRELIO.Data.Item(_LabelDataItem.Name));

                // When the label variable has no unit, UnitAssignmentContainer is cleared.
                if (!string.IsNullOrEmpty(_LabelDataItem.Definition.Unit))
                {
                    VariableDefinition vridef = Device.GetVariableDefinition(_LabelDataItem.Definition.Unit);
                    // Only a unit variable of this type gets a control; an enum label is built for
                    // that unit variable.
                    if (vridef.TypeOf == "SpecialViscosityUnitDataItem")
                    {
                        LabelDefinition ldef = new LabelDefinition();
                        ldef.Name = vridef.Name;
                        ldef.TypeOf = "EnumLabel";

                        IControl label = Device.ControlFactory.CreateControl(Controller, null, ldef);
                        // The factory result is placed only if it is a UIElement; otherwise the
                        // cast gives null and the container ends up empty.
                        UnitAssignmentContainer.Content = label as UIElement;
                    }
                    else
                    {
                        UnitAssignmentContainer.Content = null;
                    }
                }
                else
                {
                    UnitAssignmentContainer.Content = null;
                }
            }
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Dropping the last value on dispose means a later data change would be treated as
                // new.
                if (_OldPV != null)
                {
                    _OldPV = null;
                }
            }

            base.Dispose(disposable);
        }

    }
}

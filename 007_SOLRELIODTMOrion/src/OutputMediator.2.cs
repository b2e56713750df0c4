using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTMOrion
{
    internal partial class OutputMediator
    {
        /// <summary>
        /// Shows on the range controls of an mA output the unit of the variable the output is
        /// assigned to: the selected entry of the variable-code item names the variable, its
        /// definition names its unit item, and that item's selected entry gives the text. When any of
        /// these is missing the text is empty, which SetUnitText takes as no unit.
        /// </summary>
        private void HandlePVUnit(string variableCodeItemName, string[] controls)
        {
            string pvUnitText = string.Empty;
            EnumDataItem variableCode = _DeviceWidget.GetItem(variableCodeItemName) as EnumDataItem;
            if (variableCode != null && variableCode.CurrentEnumDataValue != null)
            {
                VariableDefinition variableDefinition = Device.GetVariableDefinition(variableCode.CurrentEnumDataValue.Name);
                if (variableDefinition != null && !string.IsNullOrEmpty(variableDefinition.Unit))
                {
                    EnumDataItem unit = _DeviceWidget.GetItem(variableDefinition.Unit) as EnumDataItem;
                    if (unit != null && unit.CurrentEnumDataValue != null)
                    {
                        pvUnitText = unit.CurrentEnumDataValue.Text;
                    }
                }
            }
            SetUnitText(controls, pvUnitText);
        }
    }
}

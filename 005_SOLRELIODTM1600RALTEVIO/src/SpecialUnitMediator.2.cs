using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    partial class SpecialUnitMediator
    {
        /// <summary>
        /// Shows on the controls the unit of the variable the variable-code item selects: the selected entry of that
        /// item names the variable, the variable's definition names its unit item, and that item's selected entry
        /// gives the text. When any of these is missing the text is empty, which SetUnitText takes as no unit.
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

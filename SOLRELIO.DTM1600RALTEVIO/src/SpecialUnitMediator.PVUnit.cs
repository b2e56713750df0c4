namespace SOLRELIO.DTM1600RALTEVIO
{
    partial class SpecialUnitMediator
    {
        /// <summary>
        /// Shows on the controls the unit of the variable the variable-code item selects (empty: no unit).
        /// </summary>
        private void HandlePVUnit(string variableCodeItemName, string[] controls)
        {
            SetUnitText(controls, GetPVUnitText(variableCodeItemName));
        }
    }
}

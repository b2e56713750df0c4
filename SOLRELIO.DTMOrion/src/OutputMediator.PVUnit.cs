namespace SOLRELIO.DTMOrion
{
    internal partial class OutputMediator
    {
        /// <summary>
        /// Shows on the range controls of an mA output the unit of the variable the output is
        /// assigned to (empty: no unit).
        /// </summary>
        private void HandlePVUnit(string variableCodeItemName, string[] controls)
        {
            SetUnitText(controls, GetPVUnitText(variableCodeItemName));
        }
    }
}

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// The direction of a MmiUtility conversion: from the table's common unit to the device's (native) unit, or
    /// from a user's unit back to the common unit.
    /// </summary>
    public enum UnitConversionType
    {
        FROM_COMMON_TO_NATIVE,
        User
    }
}

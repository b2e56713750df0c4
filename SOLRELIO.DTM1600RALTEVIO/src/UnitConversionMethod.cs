namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// How MmiUtility converts a unit code of a conversion table to the table's common unit: not at all,
    /// by an offset (Bias), by a factor (Scalar) or by a formula of its own (Function).
    /// </summary>
    public enum UnitConversionMethod
    {
        NONE,
        Bias,
        Scalar,
        Function
    }
}

namespace SOLRELIO.Data
{
    /// <summary>
    /// HART unit codes of a channel whose unit text is the special unit variable.
    /// </summary>
    public enum HARTChanSpecialUnitCode
    {
        NoChanUnit = 250,
        CustomSpecial = 253
    }
}

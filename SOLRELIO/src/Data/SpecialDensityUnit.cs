namespace SOLRELIO.Data
{
    /// <summary>
    /// Unit codes whose text is the device's custom unit label.
    /// </summary>
    public enum SpecialDensityUnit
    {
        SpecialUnit = 253,
        Reserved = 255
    }
}

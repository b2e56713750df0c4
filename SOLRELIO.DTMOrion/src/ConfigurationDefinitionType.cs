namespace SOLRELIO.Core
{
    /// <summary>
    /// Names of the configuration element types (the TypeOf of a definition, as the
    /// configurationElementTypeSection names it) that the Orion screens test for or set.
    /// </summary>
    public enum ConfigurationDefinitionType
    {
        SpecialViscosityUnitDataItem,
        EnumLabel
    }
}

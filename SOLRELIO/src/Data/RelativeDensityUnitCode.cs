namespace SOLRELIO.Data
{
    /// <summary>
    /// Unit codes of a density unit variable that mean the unit text comes from elsewhere.
    /// </summary>
    public enum RelativeDensityUnitCode
    {
        VolumetricFlowRateUnitsAreStandard = 170,
        VolumetricFlowRateUnitsAreSpecial = 171,
        DensityUnitsAreSpecial = 172,
        AirDensityOrMolecularMassUnitsAreSpecial = 173
    }
}

namespace SOLRELIO.Data
{
    /// <summary>
    /// Viscosity method of the density meter.
    /// </summary>
    public enum DensityViscosityMethod
    {
        UseDynViscReferTemp = 1
    }
}

namespace SOLRELIO.Data
{
    /// <summary>
    /// HART unit codes of dynamic viscosity.
    /// </summary>
    public enum DynamicViscosityUnit
    {
        centipoise = 55,
        pascalSecond = 170
    }
}

namespace SOLRELIO.Data
{
    /// <summary>
    /// HART unit code of kinematic viscosity.
    /// </summary>
    public enum KinematicViscosityUnit
    {
        centiStokes = 54
    }
}

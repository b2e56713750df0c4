namespace SOLRELIO.Data
{
    /// <summary>
    /// Kind of the viscosity matrix data.
    /// </summary>
    public enum MatrixDataUnit
    {
        KinVisCoeffA = 1
    }
}

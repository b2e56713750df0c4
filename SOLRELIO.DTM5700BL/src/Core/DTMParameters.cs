namespace SOLRELIO.Core
{
    /// <summary>
    /// Names of device items that the 5700 wizard pages write by name (parameter.ToString()).
    /// </summary>
    public enum DTMParameters
    {
        EnableFCFVerification
    }
}

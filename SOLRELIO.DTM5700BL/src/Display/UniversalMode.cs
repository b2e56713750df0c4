namespace SOLRELIO.Display
{
    /// <summary>
    /// Values of the HartUniversalMode item (HART universal revision the device runs in).
    /// </summary>
    public enum UniversalMode
    {
        fiveMode = 5
    }
}

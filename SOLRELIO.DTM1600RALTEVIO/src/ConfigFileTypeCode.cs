namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Values of the device item ConfigFileType that select the configuration file a save or restore works on;
    /// InputFile is the matrix file (the file type LoadMatrixFilefromInternalMemory restores).
    /// </summary>
    public enum ConfigFileTypeCode
    {
        InputFile = 5
    }
}

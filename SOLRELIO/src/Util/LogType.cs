namespace SOLRELIO.Util
{
    /// <summary>
    /// Where a Logger writes. Callers spell the file kind differently; all spellings are one member.
    /// </summary>
    public enum LogType
    {
        File,
        FILE = File,
        LOGFILE = File,
        FileLog = File
    }
}

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// The ConfigSeverity of an alert entry (enumeration item) whose severity cannot be changed.
    /// </summary>
    public enum NonConfigSeverityLevel
    {
        No
    }
}

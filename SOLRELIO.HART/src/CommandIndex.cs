namespace SOLRELIO.HART
{
    /// <summary>
    /// Alarm index codes the HART data source starts from (HartDataSource.AlarmIndexCode).
    /// </summary>
    public enum CommandIndex
    {
        RecordStandardConfigurationAlarm = 0
    }
}

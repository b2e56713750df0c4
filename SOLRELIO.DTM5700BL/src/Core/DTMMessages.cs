namespace SOLRELIO.Core
{
    /// <summary>
    /// Resource keys of messages that the 5700 wizard pages look up by name (message.ToString()).
    /// </summary>
    public enum DTMMessages
    {
        smart_meter_ver_pass_label,
        smart_meter_ver_failed_label
    }
}

namespace SOLRELIO.Core
{
    /// <summary>
    /// Input/output state of a data item or control, shown by its status icon.
    /// </summary>
    public enum IOStatus
    {
        None,
        NoState,
        Uninitialized,
        Loaded,
        Good,
        Ok,
        Normal,
        Bad,
        BadOutOfService,
        Error,
        Alarm,
        Read,
        Static,
        Dynamic,
        OnDynamicRead,
        IODynamic,
        IOInProgress,
        IOCompleted,
        Edit,
        Dirty,
        Modified,
        ModifiedNotSent,
        SendPending,
        HotState,
        ManualState,
        Forced,
        Writable,
        NotWritable,
        Disabled,
        Unlocked
    }
}

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Life cycle of a device DTM as DeviceDTMBase keeps it: Created until persistence (InitNew/Load)
    /// has initialized it, Offline with its data set, Active once the frame has given its environment,
    /// Connected when it holds the frame's communication, Online once the device is validated,
    /// Uploaded after an upload while online, Released after PrepareToRelease. Overview and D2DComm
    /// are states of the Orion DTMs.
    /// </summary>
    public enum DTMState
    {
        Created,
        Offline,
        Active,
        Connected,
        Online,
        Uploaded,
        Overview,
        D2DComm,
        Released
    }
}

/*
 * Possible outcomes of processing a frame; None is the type's default value.
 */
namespace SOLRELIO.Modbus
{
    public enum FrameProcessStatus
    {
        None,
        More,
        NotEnoughData,
        Error,
        Completed,
        Failed,
    }
}

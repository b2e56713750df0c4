/*
 * Names the stages of a master request: sending, receiving, completion and retry.
 */
namespace SOLRELIO.Modbus
{
    public enum ModbusMasterRequestState
    {
        None,
        Ready,
        Send,
        Receive,
        Completed,
        Retry
    }
}

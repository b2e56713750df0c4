namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Priorities the output pages write their edited (hot) items with (IAsyncIO.WriteHotItemsAsync):
    /// Edge for the channel and output settings pages, NoEdge for the primary mA output page, as the
    /// shared Orion pages of SOLRELIO.DTMOrion pass 1 and 0 for the same writes.
    /// </summary>
    public static class ExecutionMode
    {
        public const int NoEdge = 0;

        public const int Edge = 1;
    }
}

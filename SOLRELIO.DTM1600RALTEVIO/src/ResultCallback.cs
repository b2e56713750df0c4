namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Tells the caller of an output fix/unfix helper whether the device took the write.
    /// </summary>
    public delegate void ResultCallback(bool response);
}

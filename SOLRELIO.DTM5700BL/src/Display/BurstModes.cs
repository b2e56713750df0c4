namespace SOLRELIO.Display
{
    /// <summary>
    /// Values of the burst control items (BurstControlIndex0..2): "other" is the value with which a burst message is
    /// sent, the one at which the burst fields are enabled.
    /// </summary>
    public enum BurstModes
    {
        other = 1
    }
}

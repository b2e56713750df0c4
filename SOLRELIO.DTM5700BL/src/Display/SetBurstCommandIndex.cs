namespace SOLRELIO.Display
{
    /// <summary>
    /// Values of the burst command items (BurstCommandIndex0..2): the number of the HART command sent in burst.
    /// </summary>
    public enum SetBurstCommandIndex
    {
        one = 1,
        two = 2,
        three = 3,
        fortyEight = 48
    }
}

namespace SOLRELIO.Common
{
    /// <summary>
    /// Status code values.
    /// </summary>
    public static class StatusCodes
    {
        public const int Good = 0;
    }
}

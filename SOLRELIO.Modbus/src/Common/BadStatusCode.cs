namespace SOLRELIO.Common
{
    /// <summary>
    /// Status code numbers that results and diagnostics start from: Failed until the write or read
    /// succeeds, None where nothing has failed yet.
    /// </summary>
    public static class BadStatusCode
    {
        public const int None = 0;

        public const int Failed = 5100;
    }
}

namespace SOLRELIO.Common
{
    /// <summary>
    /// Result codes of an item operation (the status code of an item result or diagnostic).
    /// </summary>
    public static class ResultID
    {
        /// <summary>
        /// Success (the code of StatusCode.Good).
        /// </summary>
        public const int S_OK = 0;
    }
}

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// DTM5700 global environment variables
    /// </summary>
    static class Globals
    {
        // Unit Test switch
        internal const string UnitTestSymbol = "UNIT_TESTS";
    }
}

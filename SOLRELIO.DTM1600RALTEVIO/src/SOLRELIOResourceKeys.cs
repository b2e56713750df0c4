namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Resource keys the screens pass where a text is looked up by the device's resource provider, e.g. the title
    /// of ShowUserDialog.
    /// </summary>
    public static class SOLRELIOResourceKeys
    {
        public const string ApplicationTitle = "res_ApplicationTitle";
    }
}

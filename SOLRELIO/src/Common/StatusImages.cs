namespace SOLRELIO.Common
{
    /// <summary>
    /// Defines constants corresponding to Status images of a Node in the Network Tree.
    /// </summary>
    public class StatusImages
    {
        #region Status Images

        /// <summary>
        /// Error.ico
        /// </summary>
        public const string Error = "Error.ico";

        /// <summary>
        /// Edit.ico
        /// </summary>
        public const string Edit = "Edit.ico";

        /// <summary>
        /// onload.ico
        /// </summary>
        public const string Onload = "onload.ico";

        /// <summary>
        /// onread.ico
        /// </summary>
        public const string Onread = "onread.ico";


        #endregion
    }

    // End of file StatusImages.cs
}

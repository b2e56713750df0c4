namespace SOLRELIO.HART
{
    using SOLRELIO.Util;

    /// <summary>
    /// This is the container class for a HART response packet.
    /// </summary>
    public class HartCommandResponse
    {
        #region Private Variables

        private HartParameterCollection _Parameters;

        #endregion Private Variables

        #region Public Accessors

        /// <summary>
        /// Starts as an empty collection. The setter has no guard, so a caller can replace the list
        /// or set it to null.
        /// </summary>
        public HartParameterCollection Parameters
        {
            get { return _Parameters; }
            set { _Parameters = value; }
        }
        #endregion Public Accessors

        #region Constructors

        /// <summary>
        /// The constructor for the Hart Command Response.
        /// </summary>
        public HartCommandResponse()
        {
            // Created here so a new response never starts with a null Parameters.
            _Parameters = new HartParameterCollection();
        }
        #endregion Constructors
    }
}

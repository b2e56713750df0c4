namespace SOLRELIO.DTMOrion
{
    using System;
    using SOLRELIO.Util;
    using SOLRELIO.HARTDTM;
    /// <summary>
    /// Parses the response of HART command 252 from Orion
    /// </summary>
    internal class HARTCommand252Response : HARTCommandResponse
    {
        #region Private Fields

        /// <summary>
        /// Transaction command number
        /// </summary>
        private byte _TransactionCommandNumber;

        /// <summary>
        /// Option board code
        /// </summary>     
        private byte _OptionBoardCode;

        /// <summary>
        /// Gas Measurement Type
        /// </summary>    
        private byte _GasMeasurementType;

        /// <summary>
        /// Fork Type
        /// </summary>
        private byte _ForkType;

        /// <summary>
        /// Interface type
        /// </summary>
        private byte _InterfaceType;

        /// <summary>
        /// Fork Tine Length
        /// </summary>
        private byte _ForkTineLength;

        #endregion Private Fields



        #region Public Properties

        /// <summary>
        /// Gets the _TransactionCommandNumber
        /// </summary>
        public byte TransactionCommandNumber
        {
            get { return this._TransactionCommandNumber; }
        }
        /// <summary>
        /// Gets the _OptionBoardCode
        /// </summary>
        public byte OptionBoardCode
        {
            get { return this._OptionBoardCode; }
        }
        /// <summary>
        /// Gets the _GasMeasurementType
        /// </summary>
        public byte GasMeasurementType
        {
            get { return this._GasMeasurementType; }
        }
        /// <summary>
        /// Gets the ForkType
        /// </summary>
        public byte ForkType
        {
            get { return this._ForkType; }
        }

        /// <summary>
        /// Gets the InterfaceType
        /// </summary>
        public byte InterfaceType
        {
            get { return this._InterfaceType; }
        }

        /// <summary>
        /// Gets the ForkTineLength
        /// </summary>
        public byte ForkTineLength
        {
            get { return this._ForkTineLength; }
        }
        #endregion Public Properties


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HARTCommand252Response"/> class
        /// </summary>
        /// <param name="data">response data received from the device</param>
        /// <param name="logger">logger for logging</param>
        public HARTCommand252Response(byte[] data, ILogger logger)
            : base(data, logger)
        {
        }

        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Converts the response received from the device.
        /// </summary>
        protected override void ParseResponse()
        {

            // The fields are taken from fixed offsets 6 through 11 of the reply, one byte each.
            // The data must therefore hold at least 12 bytes, and moving any field shifts every
            // property that reads it.
            _TransactionCommandNumber = this.GetByteValue(6);
            _OptionBoardCode = this.GetByteValue(7);
            _GasMeasurementType = this.GetByteValue(8);
            _ForkType = this.GetByteValue(9);
            _InterfaceType = this.GetByteValue(10);
            _ForkTineLength = this.GetByteValue(11);
        }
        #endregion Public Methods
    }
}

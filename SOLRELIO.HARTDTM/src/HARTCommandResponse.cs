using SOLRELIO.Util;

namespace SOLRELIO.HARTDTM
{
    /// <summary>
    /// Base of the parsers of a HART command's reply: the reply data is kept and parsed at once by the
    /// derived class (ParseResponse), which takes its fields by offset.
    /// </summary>
    public abstract class HARTCommandResponse
    {
        protected readonly byte[] _Data;
        protected readonly ILogger _Log;

        protected HARTCommandResponse(byte[] data, ILogger logger)
        {
            _Data = data ?? new byte[0];
            _Log = logger;
            ParseResponse();
        }

        protected abstract void ParseResponse();

        /// <summary>
        /// The byte at the offset of the reply; 0 (and an error logged) beyond its end.
        /// </summary>
        protected byte GetByteValue(int offset)
        {
            if (offset < 0 || offset >= _Data.Length)
            {
                _Log.Error(string.Format("HARTCommandResponse::GetByteValue: offset {0} is beyond the {1} bytes of the reply", offset, _Data.Length));
                return 0;
            }
            return _Data[offset];
        }
    }
}

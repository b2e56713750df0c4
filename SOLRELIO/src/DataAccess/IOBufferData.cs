using System;

namespace SOLRELIO.DataAccess
{
    /// <summary>
    /// The bytes of one direction of a channel transaction, when they passed the channel and
    /// whether they made a valid frame.
    /// </summary>
    public class IOBufferData
    {
        public IOBufferData()
        {
            IsValid = true;
        }

        public object Data { get; set; }

        public DateTime TimeStamp { get; set; }

        public bool IsValid { get; set; }
    }
}

using System;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Carries the response of a read of a widget's items.
    /// </summary>
    public class ResultValueItemsEventArgs : EventArgs
    {
        public ResultValueItemsEventArgs(ReadResponse response)
        {
            Response = response;
        }

        public ReadResponse Response { get; private set; }
    }
}

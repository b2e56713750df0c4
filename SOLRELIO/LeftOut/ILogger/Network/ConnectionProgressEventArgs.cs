/*
 * Event arguments carrying one value of type T, fixed at construction and read back through Data.
 */
namespace SOLRELIO.Network
{
    using System;

    public class ConnectionProgressEventArgs<T> : EventArgs
    {
        private T _data;

        public ConnectionProgressEventArgs(T data)
        {
            _data = data;
        }

        public T Data
        {
            get
            {
                return _data;
            }
        }
    }
}

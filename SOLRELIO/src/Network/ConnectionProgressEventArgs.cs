/*
 * Event arguments carrying one payload of any type, fixed at construction and exposed read-only as
 * Data.
 */
using System;

namespace SOLRELIO.Network
{
    public class ConnectionProgressEventArgs<T> : EventArgs
    {
        private T _data;

        public ConnectionProgressEventArgs(T data)
        {
            this._data = data;
        }

        public T Data
        {
            get { return _data; }
        }
    }
}

/*
 * Carries the new and previous values for a ValueChanged event; both are set once in the
 * constructor and cannot be changed from outside.
 */
using System;
namespace SOLRELIO.Data
{
    public class ValueChangedEventArgs : EventArgs
    {
        public object Value
        {
            get;
            private set;
        }
        public object OldValue
        {
            get;
            private set;
        }
        public ValueChangedEventArgs(object value, object oldValue)
        {
            this.OldValue = oldValue;
            this.Value = value;
        }
    }
}

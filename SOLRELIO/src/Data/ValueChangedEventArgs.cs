using System;

namespace SOLRELIO.Data
{
  public class ValueChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the new value.
    /// </summary>
    public object Value { get; private set; }

    /// <summary>
    /// Gets the previous value.
    /// </summary>
    public object OldValue { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ValueChangedEventArgs"/> class.
    /// </summary>
    /// <param name="value">The new value.</param>
    /// <param name="oldValue">The previous value.</param>
    public ValueChangedEventArgs(object value, object oldValue)
    {
      // Both values are stored as given, so the event carries references, not copies.
      OldValue = oldValue;
      Value = value;
    }   

  }

}

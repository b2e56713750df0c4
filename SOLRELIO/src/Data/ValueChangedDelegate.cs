namespace SOLRELIO.Data
{
    /// <summary>
    /// Raised when a variable's value changes.
    /// </summary>
    public delegate void ValueChangedDelegate(object sender, ValueChangedEventArgs args);
}

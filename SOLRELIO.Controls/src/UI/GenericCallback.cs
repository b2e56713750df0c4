namespace SOLRELIO.UI
{
    /// <summary>
    /// Called back with the result of an asynchronous step, e.g. the name of the method path a
    /// flow page chose.
    /// </summary>
    public delegate void GenericCallback(object result);
}

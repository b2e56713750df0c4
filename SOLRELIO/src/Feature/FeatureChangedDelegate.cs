namespace SOLRELIO.Feature
{
    /// <summary>
    /// Raised by a feature when it has been read or its value has changed.
    /// </summary>
    public delegate void FeatureChangedDelegate(object sender, FeatureChangedEventArgs args);
}

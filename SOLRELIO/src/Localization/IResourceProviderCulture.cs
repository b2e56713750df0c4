namespace SOLRELIO.Localization
{
    /// <summary>
    /// Sets the culture whose text a resource provider serves.
    /// </summary>
    public interface IResourceProviderCulture
    {
        void SetCurrentUICulture(string culture);
    }
}

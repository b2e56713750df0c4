namespace SOLRELIO.Localization
{
    /// <summary>
    /// A control whose texts follow the language of the resource provider.
    /// </summary>
    public interface ILocalizable
    {
        void OnCultureChanged(string culture);
    }
}

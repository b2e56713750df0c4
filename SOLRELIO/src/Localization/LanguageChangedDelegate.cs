namespace SOLRELIO.Localization
{
    /// <summary>
    /// Raised when the interface language changes; culture names the new language.
    /// </summary>
    public delegate void LanguageChangedDelegate(string culture);
}

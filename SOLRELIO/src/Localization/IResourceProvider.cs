using System;

namespace SOLRELIO.Localization
{
    /// <summary>
    /// Looks up the localized text for a resource key and tells when the language changes.
    /// </summary>
    public interface IResourceProvider : IDisposable
    {
        event LanguageChangedDelegate LanguageChanged;

        string GetString(string lookupString);
    }
}

namespace SOLRELIO.UI
{
    /// <summary>
    /// Values the pages of one wizard share with each other, by key.
    /// </summary>
    public interface IWizardContainer
    {
        void SetValue(string key, object value);

        object GetValue(string key);
    }
}

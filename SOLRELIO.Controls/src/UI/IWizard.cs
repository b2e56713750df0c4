namespace SOLRELIO.UI
{
    /// <summary>
    /// What a wizard page may do to the wizard that shows it: queue or drop method paths and pages,
    /// set the buttons, and mark how the method ends when the user cancels.
    /// </summary>
    public interface IWizard
    {
        bool IsMethodAborted { get; set; }

        bool IsCustomMethodAbort { get; set; }

        void AddMethodPath(string pathName);

        void RemoveCurrentMethodPath();

        void RemoveMethodPath(string name);

        void RemovePage(string name);

        void RemoveAllPages();

        void SetButtonState(MethodPageButtonState state);
    }
}

using System;
using SOLRELIO.Common;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A wizard page as the wizard drives it: it is handed its wizard, controller, definition and
    /// shared values, entered and left as the user moves, and asked before each move.
    /// </summary>
    public interface IMethodPage : IDisposable
    {
        IWizard Wizard { get; set; }

        IWidgetController Controller { get; set; }

        MethodPageDefinition PageDefinition { get; set; }

        IWizardContainer WizardContainer { get; set; }

        void Enter();

        void Leave();

        void ReEnter();

        void OnNext(LoadNextCallback callback);

        void OnBack();

        void OnCancel(LoadCancelCallback callback);

        void OnFinish();

        void WidgetClosing();

        void GetFlow(GenericCallback callback);
    }
}

using SOLRELIO.Network;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The controller of a method widget (wizard). Its pages attach their own subscriptions and
    /// mediators to it when entered and detach them when left (Subscribe/UnSubscribe,
    /// RegisterMediator/UnRegisterMediator of WidgetController).
    /// </summary>
    public class MethodWidgetController : WidgetController
    {
        public MethodWidgetController(IDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// A wizard builds a page's controls when it first shows the page: a control of a name that a control of an earlier
        /// page holds takes the name, so the page shown gets what its code and mediators look up.
        /// </summary>
        public override void AddControl(IControl control)
        {
            IControl held = control != null && control.Definition != null ? GetControl(control.Definition.Name) : null;
            if (held != null && held != control)
            {
                RemoveControl(held);
            }
            base.AddControl(control);
        }
    }
}

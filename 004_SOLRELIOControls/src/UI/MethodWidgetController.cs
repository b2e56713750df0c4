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
    }
}

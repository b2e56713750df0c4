using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The widget of a DTM's use case (a Widget of the UI configuration shown through the "Widget"
    /// template): it shows the layout its "View" element holds, built with its controls through the
    /// device's control factory (as MethodPageLayout builds a wizard page), then lets its controller
    /// build its mediators and subscribe its items.
    /// </summary>
    public class DTMWidget : WidgetControl, IDTMWidget
    {
        public override void Initialize()
        {
            base.Initialize();
            ElementDefinition view = Definition != null ? Definition.GetElement("View") as ElementDefinition : null;
            LayoutDefinition layout = view != null ? view.Children.FirstOrDefault() as LayoutDefinition : null;
            if (layout != null && Device != null && Device.ControlFactory != null)
            {
                Content = Device.ControlFactory.CreateControl(Controller, this, layout);
            }
            if (Controller != null)
            {
                Controller.Initialize();
                Controller.Subscribe();
            }
        }
    }
}

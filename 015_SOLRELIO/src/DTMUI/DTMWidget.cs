using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The widget of a DTM's use case (a widget of the UI configuration shown through the "DTMWidget"
    /// template): it builds the controls its definition holds, one under the other, through the
    /// device's control factory, then lets its controller build its mediators and subscribe its items.
    /// </summary>
    public class DTMWidget : WidgetControl, IDTMWidget
    {
        private readonly StackPanel _Panel = new StackPanel();

        public DTMWidget()
        {
            Content = _Panel;
        }

        public override void Initialize()
        {
            base.Initialize();
            if (Definition != null && Device != null && Device.ControlFactory != null)
            {
                foreach (IConfigurationElement child in Definition.Children)
                {
                    ControlDefinition controlDefinition = child as ControlDefinition;
                    if (controlDefinition == null)
                    {
                        continue;
                    }
                    UIElement control = Device.ControlFactory.CreateControl(Controller, this, controlDefinition) as UIElement;
                    if (control != null)
                    {
                        _Panel.Children.Add(control);
                    }
                }
            }
            if (Controller != null)
            {
                Controller.Initialize();
                Controller.Subscribe();
            }
        }
    }
}

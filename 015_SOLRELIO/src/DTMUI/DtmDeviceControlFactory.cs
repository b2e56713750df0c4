using System.Windows;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The control factory of a DTM's UI device. An ActiveX control has no WPF application whose
    /// resources hold the controls' DataTemplates, so they are looked up in the resources of the
    /// control's ContainerHost (ResourceElement), which the control sets before the host builds its
    /// view.
    /// </summary>
    public class DtmDeviceControlFactory : DeviceControlFactory
    {
        private readonly ILogger _Log;

        public DtmDeviceControlFactory(ILogger logger)
        {
            _Log = logger;
        }

        public DtmDeviceControlFactory(NLog.Logger logger)
            : this(new Logger(logger))
        {
        }

        public IContainerHost ResourceElement { get; set; }

        /// <summary>
        /// The DataTemplate keyed by the definition's TypeOf in the host's resources (else the WPF
        /// application's, when there is one); null when neither has it.
        /// </summary>
        public override DataTemplate SelectTemplate(object item)
        {
            ElementDefinition definition = item as ElementDefinition;
            if (definition == null)
            {
                return null;
            }
            FrameworkElement resources = ResourceElement as FrameworkElement;
            if (resources != null)
            {
                DataTemplate template = resources.TryFindResource(definition.TypeOf) as DataTemplate;
                if (template != null)
                {
                    return template;
                }
            }
            if (Application.Current != null && Application.Current.TryFindResource(definition.TypeOf) != null)
            {
                return base.SelectTemplate(item);
            }
            _Log.Error("DtmDeviceControlFactory::SelectTemplate: no template " + definition.TypeOf + " for " + definition.Name);
            return null;
        }
    }
}

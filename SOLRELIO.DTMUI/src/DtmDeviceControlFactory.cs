using System;
using System.Windows;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The control factory of a DTM's UI device. An ActiveX control has no WPF application whose
    /// resources hold the controls' DataTemplates, so they are looked up in the resources of the
    /// control's ContainerHost (ResourceElement), which the control sets before the host builds its
    /// view; a DTM's own widgets and controls are built from the class its UI configuration's element
    /// type names (objectType).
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
        /// A template of the class the configuration's element type names (objectType: a DTM's own
        /// widgets and controls), else the DataTemplate keyed by the definition's TypeOf in the host's
        /// resources (else the WPF application's, when there is one); null when none has it.
        /// </summary>
        public override DataTemplate SelectTemplate(object item)
        {
            ElementDefinition definition = item as ElementDefinition;
            if (definition == null)
            {
                return null;
            }
            IConfigurationElement element = definition;
            while (element != null && !(element is SOLRELIO.Configuration.Configuration))
            {
                element = element.Parent;
            }
            Type objectType = element == null ? null : ((SOLRELIO.Configuration.Configuration)element).GetConfigElementType(definition.TypeOf);
            if (objectType != null)
            {
                return new DataTemplate { VisualTree = new FrameworkElementFactory(objectType) };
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

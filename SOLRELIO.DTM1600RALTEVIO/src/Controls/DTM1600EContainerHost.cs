using System;
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// The WPF content of the 1600E DTM's ActiveX control for its configuration function: a ContainerHost whose
    /// resources also hold the templates of the 1600E screens' own widgets and controls (alerts, gauges, trend chart,
    /// IP address box, totalizer assignment), which the device's DtmDeviceControlFactory finds there by TypeOf.
    /// </summary>
    public class DTM1600EContainerHost : ContainerHost
    {
        /// <summary>
        /// The 1600E screens' templates (DataTemplates keyed by the definitions' TypeOf).
        /// </summary>
        public const string DTM1600EControlTemplatesUri = "/SOLRELIO.DTM1600RALTEVIO;component/src/Controls/DTM1600EControlTemplates.xaml";

        /// <summary>
        /// The DTM object the ActiveX control was opened for (the 1600E business object).
        /// </summary>
        protected IDeviceDtm _DtmBO;

        public DTM1600EContainerHost(IDeviceDtm dtmBO, IDTMUIApplication application, NLog.Logger logger)
            : base(application, logger)
        {
            _DtmBO = dtmBO;
        }

        public override void Initialize(int functionID)
        {
            try
            {
                ResourceDictionary templates = Application.LoadComponent(new Uri(DTM1600EControlTemplatesUri, UriKind.Relative)) as ResourceDictionary;
                if (templates != null)
                {
                    Resources.MergedDictionaries.Add(templates);
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("DTM1600EContainerHost::Initialize: cannot load the 1600E control templates", ex);
            }
            base.Initialize(functionID);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _DtmBO = null;
            }
            base.Dispose(disposing);
        }
    }
}

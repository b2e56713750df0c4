using SOLRELIO.DTM;
using System.Runtime.ExceptionServices; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Media.Effects;
using NLog;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI;
using SOLRELIO.Tool;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.UI.PortConfigurationView;
using SOLRELIO.CMR.Common;
using SOLRELIO.CMR;
using SOLRELIO.CMR.Resources;
using SOLRELIO.CMR.UI;
using SOLRELIO.CMR.DeviceUI;
using SOLRELIO.CMR.Data;
using SOLRELIO.CMR.Controls;
namespace SOLRELIO.DTM
{
    /// <summary>
    /// Interaction logic  for CoriolisMassFlowmeterModuleAddInView.xaml
    /// </summary>
    public partial class CoriolisMassFlowmeterModuleAddInView : DTMDeviceControl
    {
    }
}

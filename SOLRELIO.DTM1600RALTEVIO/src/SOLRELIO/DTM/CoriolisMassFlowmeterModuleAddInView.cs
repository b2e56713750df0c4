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
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.UI;
namespace SOLRELIO.DTM
{
    /// <summary>
    /// Interaction logic  for CoriolisMassFlowmeterModuleAddInView.xaml
    /// </summary>
    public partial class CoriolisMassFlowmeterModuleAddInView : DTMDeviceControl
    {
    }
}

using System.Windows.Controls;
using System.Windows;

using System.Windows.Media.Animation;

using SOLRELIO.DTM;
using SOLRELIO.DeviceUI;
using NLog;
using SOLRELIO.Tool;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Linq.Expressions;
using SOLRELIO.Client;
using SOLRELIO.Framework;
using SOLRELIO.UI;
using SOLRELIO.CMR.Resources;
using System.Runtime.ExceptionServices;
using SOLRELIO.Controls;
using SOLRELIO.DI.UIHtml;
using SOLRELIO.CMR;
using SOLRELIO.CMR.Common;
using SOLRELIO.CMR.UI;
using SOLRELIO.CMR.DeviceUI;
using SOLRELIO.CMR.Data;
using CMR.Common;

namespace SOLRELIO.DTM
{
}

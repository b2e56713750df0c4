using System.Windows.Controls;
using System.Windows;

using System.Windows.Media.Animation;

using SOLRELIO.DTM;
using SOLRELIO.DeviceUI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Linq.Expressions;
using SOLRELIO.Client;
using SOLRELIO.UI;
using System.Runtime.ExceptionServices;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM
{
}

/*
 * A user control whose content and behavior come entirely from its XAML; the code only loads that
 * markup.
 */
namespace SOLRELIO.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OperationInProgressControl.xaml
    /// </summary>
    public partial class OperationInProgressControl : UserControl
    {
     

        public OperationInProgressControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Sets up a widget: after the base initialization it initializes its controller and then
 * subscribes it, in that order; its Loaded handler does nothing.
 */
using System;
using System.Windows;

namespace SOLRELIO.Controls
{
    public partial class DragDropWidget : WidgetControl
    {
        #region Constructor
        public DragDropWidget()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(DragDropWidget_Loaded);
        }
        #endregion

        #region Implementation

        private void DragDropWidget_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Controller.Initialize();
            Controller.Subscribe();
        }

        #endregion
    }
}

/*
 * Shows a widget in its own window. Once the window has loaded, the device control factory builds
 * the widget from WidgetDefinition and it becomes the window's content, so Device and
 * WidgetDefinition must be set before the window is shown. The template's close button closes the
 * hosted control and then the window. Pressing on the template border drags the window.
 */
namespace SOLRELIO.Controls
{
    using SOLRELIO.Common;
    using SOLRELIO.Network;
    using SOLRELIO.UI;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Dialog window that hosts a widget.
    /// </summary>
    public class ModelDialog : Window
    {
        protected Border bd;

        public IDevice Device { get; set; }

        public WidgetDefinition WidgetDefinition { get; set; }


        public ModelDialog()
        {
            this.Loaded += new RoutedEventHandler(SOLRELIOModelDialog_Loaded);
        }

        static ModelDialog()
        {
            // Makes a theme style keyed to ModelDialog apply instead of the default Window style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SOLRELIO.Controls.ModelDialog),
                    new FrameworkPropertyMetadata(typeof(ModelDialog)));
        }

        private void SOLRELIOModelDialog_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Content = Device.ControlFactory.CreateWidget(null, Device, null, WidgetDefinition);
            }
            catch (Exception exception)
            {
                // Creation errors are logged and the window stays open without content.
                Log.Error("Exception Captured", exception);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Button btnClose = this.GetTemplateChild("btnClose") as Button;
            if (btnClose != null)
            {
                btnClose.Click += new RoutedEventHandler(btnClose_Click);
            }

            bd = this.GetTemplateChild("bd") as Border;
            if (bd != null)
            {
                // DragMove requires the left mouse button to be down, which holds inside this
                // handler.
                bd.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(bd_PreviewMouseLeftButtonDown);
            }
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            IControl control = this.Content as IControl;
            if (control != null)
            {
                control.Close();
            }
            this.Close();
        }

        void bd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}

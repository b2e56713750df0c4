using System.ComponentModel;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// State of a ParameterizeView: the launcher shown over the view, a MethodOverlayWidget while a
    /// method (wizard) runs; null otherwise.
    /// </summary>
    public class ParameterizeViewModel : INotifyPropertyChanged
    {
        private IWidgetLauncher _SelectedPopupLanucher;

        public event PropertyChangedEventHandler PropertyChanged;

        public IWidgetLauncher SelectedPopupLanucher
        {
            get { return _SelectedPopupLanucher; }
            set
            {
                _SelectedPopupLanucher = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("SelectedPopupLanucher"));
                }
            }
        }
    }
}

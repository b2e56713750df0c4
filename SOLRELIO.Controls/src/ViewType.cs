using SOLRELIO;
using SOLRELIO.Controls;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The two view modes: a detailed view and a short view.
    /// </summary>
    public enum ViewType { DetailedView, ShortView}
}

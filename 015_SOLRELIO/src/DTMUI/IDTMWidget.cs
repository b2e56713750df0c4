using SOLRELIO.UI;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A widget of a DTM's screens: the generic DTMWidget and the products' own widgets (e.g. the alert
    /// widgets of 005).
    /// </summary>
    public interface IDTMWidget : IWidget
    {
    }
}

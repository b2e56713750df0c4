using SOLRELIO.UI;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A widget of a DTM's screens: the generic DTMWidget and the products' own widgets (e.g. the alert
    /// widgets of the 1600 screens).
    /// </summary>
    public interface IDTMWidget : IWidget
    {
    }
}

namespace SOLRELIO.Common
{
    /// <summary>
    /// An operation started from a widget, for example by a button or a menu item.
    /// </summary>
    public interface IOperation
    {
        bool Execute();
    }
}

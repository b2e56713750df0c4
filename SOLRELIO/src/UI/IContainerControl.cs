namespace SOLRELIO.UI
{
    /// <summary>
    /// A layout control that holds child controls.
    /// </summary>
    public interface IContainerControl
    {
        ControlCollection ControlList { get; set; }
    }
}

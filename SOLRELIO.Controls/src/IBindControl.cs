namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interface for destination controls to display a SourceControl's values
    /// </summary>
    public interface IBindControl
    {
        string ControlName { get; set; }
        ControlStyle ControlType { get; set; }
        string ControlLabel { get; set; }
        /// <summary>
        /// When true, the destination expects ControlInitialize to be called before it displays
        /// values.
        /// </summary>
        bool ControlInitializeRequired { get; set; }
        void ControlInitialize();
    }
}

namespace SOLRELIO.UI
{
    /// <summary>
    /// A control that shows one of its named states (for example "True", "False", "HartMessageInfo").
    /// </summary>
    public interface IStatusControl
    {
        void SetStatus(string status);
    }
}

namespace SOLRELIO.Infrastructure
{
    /// <summary>
    /// Who published a widget event (WidgetInfo.PublishOwner).
    /// </summary>
    public enum PublishType
    {
    }
}

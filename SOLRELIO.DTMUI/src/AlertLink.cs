namespace SOLRELIO.DTM
{
    /// <summary>
    /// A link shown with an alert: the use case it launches (WidgetLink) and the text of its button.
    /// </summary>
    public class AlertLink
    {
        public AlertLink(string widgetLink, string displayText)
        {
            WidgetLink = widgetLink;
            DisplayText = displayText;
        }

        public string WidgetLink { get; private set; }

        public string DisplayText { get; private set; }
    }
}

/*
 * Groups widget and event names, an object, its text and a publish type.
 */
namespace SOLRELIO.Infrastructure
{
    public class WidgetInfo
    {
        public string WidgetName;
        public string EventName;
        public object ObjectNode;
        public string ObjectInfo;
        public PublishType PublishOwner;
    }
}

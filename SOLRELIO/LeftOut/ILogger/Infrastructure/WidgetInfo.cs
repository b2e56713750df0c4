/*
 * Plain data holder: widget and event names, an object with a text description, and its
 * PublishType owner.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Core;
using SOLRELIO.Infrastructure;

namespace SOLRELIO.Infrastructure
{
    public class WidgetInfo
    {
        public string WidgetName;
        public string EventName;
        public Object ObjectNode;
        public String ObjectInfo;
        public PublishType PublishOwner;
    }
}

using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A page of a method widget (wizard): its "View" element holds the page's layout, Type names the page
    /// class (a MethodPage), IsLast marks the closing page. Its "Mediators" and "subscriptions" elements
    /// are built when the page is entered.
    /// </summary>
    [Serializable]
    public class MethodPageDefinition : ControlDefinition
    {
        public ElementDefinition View
        {
            get { return GetElement("View") as ElementDefinition; }
        }
    }
}

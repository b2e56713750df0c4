using System;
using System.Collections.ObjectModel;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The links of an alert, one per child of its definition: the child's name is the use case the link launches,
    /// its label the resource key of the button text (the key itself when there is no device to look it up).
    /// </summary>
    public class AlertLinkCollection : ObservableCollection<AlertLink>, IDisposable
    {
        public AlertLinkCollection(DTMAlertDefinition alertDefinition, IDevice device)
        {
            foreach (IConfigurationElement child in alertDefinition.Children)
            {
                ElementDefinition linkDefinition = child as ElementDefinition;
                if (linkDefinition == null)
                {
                    continue;
                }
                string text = linkDefinition.Label;
                if (device != null && device.ResourceProvider != null && !string.IsNullOrEmpty(text))
                {
                    text = device.ResourceProvider.GetString(text);
                }
                Add(new AlertLink(linkDefinition.Name, text));
            }
        }

        public AlertLinkCollection(DTMAlertDefinition alertDefinition)
            : this(alertDefinition, null)
        {
        }

        public void Dispose()
        {
            Clear();
        }
    }
}

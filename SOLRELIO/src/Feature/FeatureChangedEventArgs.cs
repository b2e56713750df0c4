/*
 * Carries the name of the feature that changed; the setter is protected, so only the constructor
 * or a subclass sets it.
 */
using System;
namespace SOLRELIO.Feature
{
    public class FeatureChangedEventArgs : EventArgs
    {
        public string Name
        {
            get;
            protected set;
        }
        public FeatureChangedEventArgs(string featureName)
        {
            Name = featureName;
        }
    }
}

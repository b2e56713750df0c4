using System;

namespace SOLRELIO.Feature
{
    /// <summary>
    /// A device feature read from the device. InitializeFeature starts the read, IsInitialized
    /// tells whether it is done and FeatureChanged is raised when it completes or changes.
    /// </summary>
    public interface IFeature : IDisposable
    {
        bool IsInitialized { get; set; }

        event FeatureChangedDelegate FeatureChanged;

        void InitializeFeature();

        bool IsFeatureEnabled(string name);
    }
}

using System;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Builds the device's features and answers which of them are enabled.
    /// </summary>
    public interface IFeatureManager : IDisposable
    {
        void InitializeFeatures();

        void ReadFeature(string featureName);

        void RefreshItem(string name, object value);

        bool IsFeatureEnabled(string name);

        bool IsFeatureSetMatch(string expressionString);

        bool IsAllFeaturesInitialized();

        bool IsFeatureRefreshed();

        void ExpireAllFeatures();

        void Clear();
    }
}

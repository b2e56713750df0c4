namespace SOLRELIO.Client
{
    /// <summary>
    /// Watches the device's configuration change counters and raises DeviceConfigurtionChanged
    /// when one of them changes. The counters last seen can be saved and restored as text.
    /// </summary>
    public interface IConfigChangeManager
    {
        event DeviceConfigurationChangeEventDelegate DeviceConfigurtionChanged;

        void Initialize();

        string GetChangeCounterConfigurationData();

        void SetChangeCounterConfigurationData(string data);
    }
}

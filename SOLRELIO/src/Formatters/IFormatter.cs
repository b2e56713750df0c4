using System;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// A formatter that may first read data from the device. IsInitialized tells whether that
    /// read is done, and OnInitialized is raised when it completes.
    /// </summary>
    public interface IFormatter : IDisposable
    {
        bool IsInitialized { get; set; }

        event FormatterInitializedDelegate OnInitialized;

        void InitializeFormatter();

        string Format(object value, string formatString);
    }
}

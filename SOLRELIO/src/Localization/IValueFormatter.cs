using System;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.Localization
{
    /// <summary>
    /// Formats a value for display. Device and Definition are set after construction, then
    /// Initialize is called once.
    /// </summary>
    public interface IValueFormatter : IDisposable
    {
        IDevice Device { get; set; }

        FormatterDefinition Definition { get; set; }

        void Initialize();

        string Format(object value, string formatString);
    }
}

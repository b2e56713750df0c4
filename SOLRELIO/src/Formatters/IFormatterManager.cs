using System.Collections.Generic;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Holds the device's formatters by name and formats values through them.
    /// </summary>
    public interface IFormatterManager
    {
        bool Initialize();

        void ReadFormatters(List<string> formatters);

        void Expire();

        string GetFormattedText(string formatterType, object value, string formatString);
    }
}

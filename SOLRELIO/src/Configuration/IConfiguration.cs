using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A configuration read from an XML file, made of named sections.
    /// </summary>
    public interface IConfiguration : IDisposable
    {
        /// <summary>
        /// Reads the file and adds its sections; returns false when the file cannot be read.
        /// </summary>
        bool Load(string path);

        /// <summary>
        /// Builds what the configuration offers from its loaded sections.
        /// </summary>
        void Initialize();

        Section GetSection(string name);

        bool HasSection(string name);

        void AddSection(Section section);
    }
}

using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A part of a composite item: Size bits (or Length bytes) from position Index of the register
    /// item named by Register. Data holds what was taken from the register at the last read.
    /// </summary>
    public class BitItemDefinition : ElementDefinition
    {
        [ConfigXMLField("register")]
        public string Register { get; set; }

        [ConfigXMLField("index")]
        public int Index { get; set; }

        [ConfigXMLField("size")]
        public int Size { get; set; }

        [ConfigXMLField("length")]
        public int Length { get; set; }

        public object Data { get; set; }
    }
}

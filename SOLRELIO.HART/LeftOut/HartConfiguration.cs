/*
 * Holds the HART settings loaded from the "HART_Configuration" XML root: state info, a map from
 * frame numbers to frame types, the command definitions and an initial state string. Each
 * command's full constructor calls GetFrameType with the frame number from its definition. Any
 * frame number missing from the map falls back to the short frame type.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    [ConfigXMLRootAttribute("HART_Configuration", "HART_Configuration.xsd")]
    public class HartConfiguration : SOLRELIO.Configuration.ConfigurationFile
    {
        public HartConfiguration()
        {
            // InitialState starts as an empty string rather than null. The initialState XML field
            // can overwrite it.
            InitialState = "";
        }

        [ConfigXML()]
        public HartStateInfoDefinition StateInfo
        {
            get { return _StateInfo; }
        }
        private HartStateInfoDefinition _StateInfo = new HartStateInfoDefinition();

        [ConfigXML("FrameConfiguration")]
        public HartFrameConfiguration FrameConfiguration
        {
            get { return _FrameConfiguration; }
        }
        private HartFrameConfiguration _FrameConfiguration = new HartFrameConfiguration();

        [ConfigXML()]
        public HartCommandDefinitionCollection CommandDefinitions
        {
            get { return _CommandDefinitions; }
        }
        private HartCommandDefinitionCollection _CommandDefinitions = new HartCommandDefinitionCollection();

        [ConfigXMLField("initialState")]
        public string InitialState
        {
            get;
            set;
        }

        #region Methods

        /// <summary>
        /// Gets the frame type configured for a frame number, or the short frame type if none is configured.
        /// </summary>
        /// <param name="frame"></param>
        public HartFrameType GetFrameType(int frame)
        {
            // TryGetValue keeps lookups for unmapped frames from throwing. For example, if only
            // frame 1 is mapped, asking for frame 3 returns HartFrameType.Short.
            if (FrameConfiguration.TryGetValue(frame, out HartFrameType command) == true)
            {
                return command;
            }
            else
            {
                return HartFrameType.Short;
            }
        }

        #endregion
    }
}

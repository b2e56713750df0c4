/*
 * An element definition adding a single Priority, parsed from the "priority" configuration field;
 * it has the same shape as StateDefinition.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    public class ModbusStateDefinition : ElementDefinition
    {
        #region Public Properties

        #region Parsed Values

        [ConfigXMLField("priority")]
        public int Priority { get; set; }

        #endregion Parsed Values

        #endregion Public Properties
    }
}

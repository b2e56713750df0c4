/*
 * An element definition adding one integer Priority, parsed from the "priority" configuration
 * field, the same single field that ModbusStateDefinition has.
 */
using System;

using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{
    [Serializable]
    public class StateDefinition : ElementDefinition
    {
        #region Public Properties

        #region Parsed Values

        [ConfigXMLField("priority")]
        public int Priority { get; set; }

        #endregion Parsed Values

        #endregion Public Properties

        #region Public Methods
        #endregion Public Methods

    }
}

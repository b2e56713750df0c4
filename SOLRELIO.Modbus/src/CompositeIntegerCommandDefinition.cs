/*
 * Definition for an integer assembled from several bit items with a configurable mask, routed by
 * name to the composite integer read and write commands.
 */
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    public class CompositeIntegerCommandDefinition : ModbusCommandDefinition
    {
        private List<BitItemDefinition> _CompositeItemDefinitions;

      
        public List<BitItemDefinition> BitItemDefinitions
        {
            get { return _CompositeItemDefinitions; }
            set { _CompositeItemDefinitions = value;  }
        }

        [ConfigXMLFieldAttribute("maskValue")]
        public int MaskValue
        {
            get;
            set;
        }

        public CompositeIntegerCommandDefinition()
        {
            ReadCommand = "CompositeIntegerReadCommand";

            WriteCommand = "CompositeIntegerWriteCommand";
        }

        /// <summary>
        /// Rebuilds the list from scratch out of the current configuration children, keeping only
        /// BitItemDefinition children in their original order. Until this runs or the list is
        /// assigned, BitItemDefinitions is null.
        /// </summary>
        public virtual void UpdateCompositeItemDefinitions()
        {
            _CompositeItemDefinitions = new List<BitItemDefinition>();

            GetChildren().ToList().ForEach(CP =>

                {
                    if (CP is BitItemDefinition)         
                        _CompositeItemDefinitions.Add(CP as BitItemDefinition);                    
                });

        }
    }
}

/*
 * Builds the state items for an enumerated-state command from its configuration children. It also
 * builds one merged list of their bit items, with each register appearing once.
 * UpdateCompositeItemDefinitions must run before EnumStateItems or BitItemDefinitions are read,
 * because both are rebuilt there. EnumStateItems stays null until that first call.
 */
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class EnumStateCommandDefinition : CompositeIntegerCommandDefinition
    {
        private List<StateItemDefinition> _EnumStateItems;

        [ConfigXMLField("defaultState")]
        public string DefaultState { get; set; }

        public List<StateItemDefinition> EnumStateItems { get { return _EnumStateItems; } }

        public EnumStateCommandDefinition()
        {
            ReadCommand = "EnumStateItemReadCommand";
            DefaultState = string.Empty;
        }

        public override void UpdateCompositeItemDefinitions()
        {
            // Both lists are rebuilt from scratch on each call, so repeated calls do not pile up
            // entries. Children that are not StateItemDefinition are skipped.
            _EnumStateItems = new List<StateItemDefinition>();
            GetChildren().ToList().ForEach(CP =>
                                          {
                                              if (CP is StateItemDefinition)
                                              {
                                                  _EnumStateItems.Add(CP as StateItemDefinition);
                                              }
                                          });

            BitItemDefinitions = new List<BitItemDefinition>();
            _EnumStateItems.ForEach(EI =>
                                        {
                                            if (EI.Children != null)
                                            {
                                                // Every child of a state item is cast to
                                                // BitItemDefinition by the foreach, so any other
                                                // child type throws here.
                                                foreach (BitItemDefinition BI in EI.GetChildren())
                                                {
                                                    // Only the first bit item seen for each register is
                                                    // kept. For example, if two states both list a bit
                                                    // on register 40, only the one from the earlier
                                                    // state is added.
                                                    if (BitItemDefinitions.Where(CP => CP.Register == BI.Register).FirstOrDefault() == null)
                                                    {
                                                        BitItemDefinitions.Add(BI);
                                                    }
                                                }
                                            }
                                        });

        }

    }

}

/*
 * An ElementDefinition subtype with no members of its own.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.EthernetIP
{ 
   public class ModbusExprCommandDefinition: ElementDefinition
    {
   }
}

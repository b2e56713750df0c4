/*
 * A configuration element type that adds no members to ElementDefinition.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    public class HartExprCommandDefinition : ElementDefinition
    {
    }
}

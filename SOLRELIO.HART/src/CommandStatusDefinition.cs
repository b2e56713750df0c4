using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    /// <summary>
    /// The CommandStatus element of a HART command definition: its children are the ErrorDefinitions
    /// (code, classification, messageID) of the response codes the command maps.
    /// </summary>
    public class CommandStatusDefinition : ElementDefinition
    {
    }
}

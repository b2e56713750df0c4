/*
 * Five element types that add nothing to HartDataItemDefinition. They differ only by type name,
 * for reply, request, extension reply, extension request and parameter items.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    public class HartReplyDefinition : HartDataItemDefinition
    {
         
    }

    public class HartRequestDefinition : HartDataItemDefinition
    {

    }

    public class HartExtensionReplyDefinition : HartDataItemDefinition
    {

    }
    public class HartExtensionRequestDefinition : HartDataItemDefinition
    {

    }

    public class HartParamDefinition : HartDataItemDefinition
    {

    }
}

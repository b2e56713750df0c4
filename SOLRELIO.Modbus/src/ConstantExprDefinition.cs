/*
 * Holds a fixed expression value read from the constantValue XML attribute and stored as an
 * untyped object.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class ConstantExprDefinition:
        ExpressionDefinition
    {
        [ConfigXMLFieldAttribute("constantValue")]
        public object ConstantValue
        {
            get;
            set;
        }
        public ConstantExprDefinition()
            : base()
        { }
    }
}

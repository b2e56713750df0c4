/*
 * Defines configuration records for expressions that point into device data with a register name,
 * an index and a length. One is for comparisons and also carries a pre-condition value. The other
 * checks a variable's read status and carries a status value.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class ComparisionExpressionDefinition:
        ExpressionDefinition
    {
        /// <summary>
        /// Each property is filled from the XML attribute named in its ConfigXMLFieldAttribute, so
        /// that string has to match the configuration key.
        /// </summary>
        [ConfigXMLFieldAttribute("register")]
        public string Register
        {
            get;
            set;
        }
        [ConfigXMLFieldAttribute("preCondition")]
        public object PreCondition
        {
            get;
            set;
        }
        /// <summary>
        /// Index and Length are plain ints, so either one is 0 when the configuration leaves it
        /// out.
        /// </summary>
        [ConfigXMLFieldAttribute("index")]
        public int Index
        {
            get;
            set;
        }
        [ConfigXMLFieldAttribute("length")]
        public int Length
        {
            get;
            set;
        }
        public ComparisionExpressionDefinition()
            : base()
        { }
    }
    #region Variable Expressions
    /// <summary>
    /// It has the same register, index and length fields as the comparison definition, with Status
    /// in place of PreCondition. It derives directly from ExpressionDefinition, so it is not a
    /// ComparisionExpressionDefinition.
    /// </summary>
    public class VariableReadStatusExpressionDefinition :
        ExpressionDefinition
    {
        [ConfigXMLFieldAttribute("register")]
        public string Register
        {
            get;
            set;
        }
        [ConfigXMLFieldAttribute("status")]
        public object Status
        {
            get;
            set;
        }
        [ConfigXMLFieldAttribute("index")]
        public int Index
        {
            get;
            set;
        }
        [ConfigXMLFieldAttribute("length")]
        public int Length
        {
            get;
            set;
        }
        public VariableReadStatusExpressionDefinition()
            : base()
        { }
    }
    #endregion
}

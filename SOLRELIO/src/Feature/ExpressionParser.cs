/*
 * Turns an infix feature expression made of names, the operators And, Or and Not, and parentheses
 * into prefix order, and records each feature name it meets. The constructor taking a string
 * parses at once; the parameterless one leaves PrefixArray and FeatureList null. FeatureExpression
 * walks PrefixArray to build its boolean test.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.Feature
{
    public class ExpressionParser
    {
        #region Members
        string _expression;
        /// <summary>
        /// Filled while the tokens are scanned in reverse, so names appear last to first as
        /// written, with duplicates kept: "A And B" gives B, A.
        /// </summary>
        private List<string> _FeatureList;
        protected string[] _PrefixArray;
        #endregion

        #region Properties
        public string[] PrefixArray
        {
            get { return _PrefixArray; }
        }
        public List<string> FeatureList
        {
            get
            {
                return _FeatureList;
            }
        }
        #endregion

        #region Constructor
        public ExpressionParser() { }

        public ExpressionParser(string expression)
        {
            _expression = expression;
            Parse();
        }
        #endregion

        #region Methods
        internal void Parse()
        {
            _FeatureList = new List<string>();
            // Padding the parentheses with spaces makes each one its own token. Only spaces split
            // tokens, and operator words match case-sensitively, so "and" is taken as a feature
            // name.
            _expression = _expression.Replace("(", " ( ");
            _expression = _expression.Replace(")", " ) ");
            string[] infix = _expression.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Prefix is built as a postfix conversion of the reversed tokens. Scanning backwards,
            // ')' acts as the opening bracket and '(' closes it, and the output is reversed again
            // at the end.
            Array.Reverse(infix);

            Stack<string> stack = new Stack<string>();
            List<string> prefix = new List<string>();

            foreach (string item in infix)
            {
                switch (item)
                {
                    case "(":
                        while (stack.Count > 0)
                        {
                            string topOperator = stack.Pop();
                            if (topOperator == ")")
                                break;
                            prefix.Add(topOperator);
                        }
                        break;
                    case ")":
                        {
                            stack.Push(item);
                        }
                        break;
                    // And pops only a single pending Not and leaves an Or below it on the stack,
                    // since Or binds looser. For "A And B Or C", the reversed tokens C, Or, B,
                    // And, A give C B A And Or, which reverses to Or And A B C.
                    case "And":
                        {
                            if (stack.Count > 0 && stack.Peek() == "Not")
                            {
                                string notOperator = stack.Pop();
                                prefix.Add(notOperator);
                            }
                            stack.Push(item);
                        }
                        break;
                    case "Or":
                        {
                            // And and Not bind tighter than Or, so every pending one is
                            // popped here.
                            while (stack.Count > 0 && (stack.Peek() == "And" || stack.Peek() == "Not"))
                            {
                                string notOperator = stack.Pop();
                                prefix.Add(notOperator);
                            }
                            stack.Push(item);
                        }
                        break;
                    case "Not":
                        {
                            stack.Push(item);
                        }
                        break;
                    default:
                        _FeatureList.Add(item);
                        prefix.Add(item);
                        break;

                }
            }

            while (stack.Count != 0)
            {
                string topOperator = stack.Pop();
                prefix.Add(topOperator);
            }

            _PrefixArray = prefix.ToArray();
            Array.Reverse(_PrefixArray);
        }
        #endregion


    }
}

/*
 * Evaluates boolean expressions over feature names. ExpressionParser pads parentheses, splits the
 * text into tokens and converts the infix form with And, Or, Not and parentheses into a prefix
 * token array, collecting operand names on the way. FeatureExpression.Evaluate parses the text
 * anew on each call and walks the prefix array backwards to build a LINQ expression tree. The
 * tree's leaves ask the IFeatureManager whether a name is enabled, and the tree is then compiled
 * and run. FeatureBase is an abstract feature holding a logger, device, name and current feature
 * set, and it raises OnFeatureRead with a FeatureChangedEventArgs naming the feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Util;
using SOLRELIO.Network;
using System.Linq.Expressions;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Client;

namespace SOLRELIO.Feature
{
    public class ExpressionParser
    {
        #region Variables
        private String _expression;
        /// <summary>
        /// Operand names in the reverse of their order in the text, because Parse adds them while
        /// scanning the reversed tokens; a name used twice appears twice.
        /// </summary>
        private List<String> _FeatureList;
        /// <summary>
        /// Tokens in prefix order, operator before operands; for "A And Not B" it holds And, A,
        /// Not, B.
        /// </summary>
        protected string[] _PrefixArray;
        #endregion

        #region Constructor
        /// <summary>
        /// Parse is not run here, so the expression, PrefixArray and FeatureList stay null.
        /// </summary>
        public ExpressionParser()
        {

        }

        /// <summary>
        /// Parses at once, so the properties are filled when construction returns; a null
        /// expression fails inside Parse at the first Replace.
        /// </summary>
        public ExpressionParser(string expression)
        {
            _expression = expression;
            Parse();
        }
        #endregion

        #region Properties
        public string[] PrefixArray 
        {
            get 
            { 
                return _PrefixArray; 
            }
        }
        public List<string> FeatureList
        {

            get
            {
                return _FeatureList;
            }

        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs an operator-stack conversion over the reversed token list and then reverses the
        /// output, which yields prefix order; Not binds tighter than And, and And tighter than Or.
        /// Trace "A And Not B": the reversed tokens are B, Not, And, A. B is emitted, Not is
        /// stacked, And emits Not and is stacked, A is emitted, and the final flush emits And. That
        /// gives B Not A And, which reverses to And A Not B.
        /// </summary>
        internal void Parse()
        {
            _FeatureList    = new List<String>();
            // Padding makes "(A" and "B)" split into separate parenthesis and name tokens.
            _expression     = _expression.Replace("(", " ( ");
            _expression     = _expression.Replace(")", " ) ");
         
            // Only spaces separate tokens; RemoveEmptyEntries drops the empty entries that padding
            // and repeated spaces leave.
            string[] infixArray =   _expression.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
            Array.Reverse(infixArray);
            
            Stack<String> stack = new Stack<String>();
            List<String> PrefixList = new List<string>();
           
            foreach (String x in infixArray)
            {
                switch (x)
                {
                    // In reversed order "(" closes a group: stacked operators are emitted until
                    // the matching ")", which is dropped.
                    case "(":
                        bool skipPop = false;
                        while (!skipPop && stack.Count > 0)
                        {
                            string token = stack.Pop();
                            if (token == ")")
                            {
                                break;
                            }
                            PrefixList.Add(token);
                        }
                        break;
                    case ")":
                        stack.Push(x);
                        break;
                    // Only a Not directly on top is emitted before And is stacked; an And or Or
                    // already on the stack stays there.
                    case "And":
                        if (stack.Count > 0)
                        {
                            if (stack.Peek() == "Not")
                            {
                                string token = stack.Pop();
                                PrefixList.Add(token);
                            }
                        }
                        stack.Push(x);
                        break;
                    // Or has the lowest precedence, so every stacked And and Not above the nearest
                    // Or or ")" is emitted first.
                    case "Or":
                        while (stack.Count > 0 && (stack.Peek() == "And" || stack.Peek() == "Not"))
                        {
                            string token = stack.Pop();
                            PrefixList.Add(token);
                        }
                        stack.Push(x);
                        break;
                    case "Not":
                        stack.Push(x);
                        break;
                    // Any other token is an operand; the match is case-sensitive, so "and" or "OR"
                    // become feature names.
                    default:
                        _FeatureList.Add(x);
                        PrefixList.Add(x);
                        break;
                }

            }

            while (stack.Count != 0)
            {
                string token = stack.Pop();
                PrefixList.Add(token);
            }
            _PrefixArray = PrefixList.ToArray();
            // Reversing the output of the reversed scan turns it into prefix order.
            Array.Reverse(_PrefixArray);
        }

        #endregion
    }

    public class FeatureChangedEventArgs : EventArgs
    {
        public string Name { get; protected set; }

        public FeatureChangedEventArgs(string featureName)
        {
            Name = featureName;
        }
    }

    public abstract class FeatureBase : IFeature, IDisposable
    {
        protected bool _IsInitialized;
        protected ILogger _Log;
        protected IDevice _Device;
        protected string _Value;

        public abstract void Read();

        public abstract bool IsFeatureEnabled(string name);

        public bool IsInitialized
        {

            get
            {
                return _IsInitialized;
            }
            set
            {
                _IsInitialized = value;
            }
        }

        protected string _Name = String.Empty;
        protected List<string> _CurrentFeatureSet = new List<string>();


        public event FeatureReadDelegate OnFeatureRead
        {
            add { _OnFeatureRead += value; }
            remove { _OnFeatureRead -= value; }
        }


        #region Constructor

        public FeatureBase(string name, IDevice device, ILogger logger)
        {
            _Log = logger;
            _Name = name;
            _Device = device;
        }
        private FeatureReadDelegate _OnFeatureRead;
        #endregion

        #region Methods
        /// <summary>
        /// Only drops the device reference; the current feature set survives here, unlike in
        /// Dispose.
        /// </summary>
        public virtual void Close()
        {
            
            _Device = null;
        }

        protected void OnFeatureInitialized(string featureName)
        {
            OnFeatureInitialized(new FeatureChangedEventArgs(featureName));
        }

        protected void OnFeatureInitialized(FeatureChangedEventArgs args)
        {
            if (_OnFeatureRead != null)
            {
                _OnFeatureRead(this, args);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {

                if (_Device != null)
                {
                    _Device = null;
                }

                if (_CurrentFeatureSet != null)
                {
                    _CurrentFeatureSet.Clear();
                    _CurrentFeatureSet = null;
                }
            }
        }
        #endregion
    }

    public class FeatureExpression : IExpression
    {
        #region Variables
        private IFeatureManager _FeatureManager;
        #endregion

        #region Constructor
        public FeatureExpression(IFeatureManager featureManager)
        {
            _FeatureManager = featureManager;
        }
        #endregion

        #region Methods
        private bool IsFeatureEnabled(string name)
        {
            return _FeatureManager.IsFeatureEnabled(name);
        }

        private bool Resolve(string expressionString)
        {
            Guard.StringNotNullOrEmpty(expressionString, "expressionString");
            ExpressionParser parser = new ExpressionParser(expressionString);
            string[] prefixArray = parser.PrefixArray;
            // Leaf test; each feature name becomes an Invoke of this lambda on a constant string.
            Expression<Func<String, bool>> featureTest = name => IsFeatureEnabled(name);

            Stack<Expression> expStack = new Stack<Expression>();

            // The prefix tokens are scanned from the end, so each operator is applied as soon as it
            // is read and its left operand is on top of the stack.
            foreach (string nameTMP in prefixArray.Reverse())
            {
                switch (nameTMP)
                {
                    case "And":
                        Expression andLeft = expStack.Pop();
                        Expression andRight = expStack.Pop();
                        // AndAlso and OrElse short-circuit, so the right operand's feature is not
                        // queried when the left one already decides the result.
                        expStack.Push(Expression.AndAlso(andLeft, andRight));
                        break;
                    case "Or":
                        Expression orLeft = expStack.Pop();
                        Expression orRight = expStack.Pop();
                        expStack.Push(Expression.OrElse(orLeft, orRight));
                        break;
                    case "Not":
                        expStack.Push(Expression.Not(expStack.Pop()));
                        break;
                    default:
                        Expression fTest = Expression.Invoke(featureTest, Expression.Constant(nameTMP));
                        expStack.Push(fTest);
                        break;
                }


            }

            
            // After a well-formed expression the stack holds one node, the whole expression; an
            // operator lacking operands makes Pop throw InvalidOperationException.
            Expression filter = expStack.Pop();

            Expression<Func<bool>> filterTestExpression = Expression.Lambda<Func<bool>>(filter);
            bool returnValue = filterTestExpression.Compile().Invoke();
            return returnValue;
        }
        #endregion

        #region IExpression Members
        public bool Evaluate(string expression)
        {
            return Resolve(expression);
        }
        #endregion
    }
}

using System;
using SOLRELIO.Client;
using SOLRELIO.Util;
using System.Collections.Generic;
using System.Linq.Expressions;
namespace SOLRELIO.Feature
{
    /// <summary>
    /// Evaluates a feature expression by looking up each feature in the feature manager.
    /// </summary>
    public class FeatureExpression : IExpression
    {
        IFeatureManager _FeatureManager;

        public FeatureExpression(IFeatureManager featureManager)
        {
            _FeatureManager = featureManager;
        }

        bool IsFeatureEnabled(string name)
        {
            return _FeatureManager.IsFeatureEnabled(name);
        }

        /// <summary>
        /// Builds a LINQ expression tree from the prefix tokens, then compiles and runs it. Throws
        /// on a null or empty expression.
        /// </summary>
        bool Resolve(string expressionString)
        {
            Guard.StringNotNullOrEmpty(expressionString, "expressionString");

            ExpressionParser expressionParser = new ExpressionParser(expressionString);

            string[] expression = expressionParser.PrefixArray;

            // Each feature lookup is called through this lambda, so the manager is asked when the
            // compiled tree runs, not when it is built.
            Expression<Func<string, bool>> IsFeatureEnabledExpression = (name) => IsFeatureEnabled(name);
            Stack<string> logical = new Stack<string>();
            Stack<Expression> output = new Stack<Expression>();
            foreach (string item in expression)
            {
                if (item == "And" || item == "Or" || item == "Not")
                {
                    logical.Push(item);
                    continue;
                }

                if (logical.Count > 0)
                {
                    // A Not just before an operand is applied straight to that operand.
                    if (logical.Peek() == "Not")
                    {
                        logical.Pop();
                        var invokeExpression = Expression.Invoke(IsFeatureEnabledExpression, Expression.Constant(item));
                        var notExpression = Expression.Not(invokeExpression);
                        output.Push(notExpression);
                        continue;
                    }
                }

                var invokeExp = Expression.Invoke(IsFeatureEnabledExpression, Expression.Constant(item));
                output.Push(invokeExp);
            }

            // Operators still pending are applied in last-in-first-out order, and each takes its
            // operands from the output stack.
            while (logical.Count != 0)
            {
                string logicalOperator = logical.Pop();

                switch (logicalOperator)
                {
                    case "And":
                        {
                            Expression rightOp = output.Pop();
                            Expression leftOp = output.Pop();
                            // AndAlso and OrElse short-circuit, so the right-hand feature may
                            // never be looked up.
                            Expression andExpression = Expression.AndAlso(leftOp, rightOp);
                            output.Push(andExpression);

                        } break;
                    case "Or":
                        {
                            Expression rightOp = output.Pop();
                            Expression leftOp = output.Pop();
                            Expression orExpression = Expression.OrElse(leftOp, rightOp);
                            output.Push(orExpression);
                        } break;
                    case "Not":
                        {
                            Expression operand = output.Pop();
                            Expression notExpression = Expression.Not(operand);
                            output.Push(notExpression);
                        } break;

                }
            }
            Expression value = output.Pop();
            var lambda = Expression.Lambda<Func<bool>>(value);
            // Compiles the expression on every call; nothing is cached.
            bool returnValue = lambda.Compile()();
            return returnValue;
        }

        public bool Evaluate(string expression)
        {
            return Resolve(expression);
        }
    }
}

/*
 * Evaluates a feature expression to true or false. ExpressionParser supplies the prefix tokens,
 * which become a LINQ expression tree whose leaves ask the feature manager whether each named
 * feature is enabled; the tree is then compiled and run. Each call parses and compiles anew.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Util;
using System.Collections.Generic;
using System.Linq.Expressions;
namespace SOLRELIO.Feature
{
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

        bool Resolve(string expressionString)
        {
            Guard.StringNotNullOrEmpty(expressionString, "expressionString");

            ExpressionParser expressionParser = new ExpressionParser(expressionString);

            string[] expression = expressionParser.PrefixArray;

            // Each name becomes an invocation of this lambda with the name as a constant. The
            // lambda captures this instance, so the feature manager is queried when the compiled
            // tree runs, not while it is built.
            Expression<Func<string, bool>> IsFeatureEnabledExpression = (name) => IsFeatureEnabled(name);
            Stack<Expression> output = new Stack<Expression>();
            // The prefix tokens are scanned from the end, so each operator is applied as soon as it
            // is read, and its left operand is then on top of the output stack.
            Array.Reverse(expression);
            foreach (string item in expression)
            {
                switch (item)
                {
                    case "And":
                        {
                            Expression leftOp = output.Pop();
                            Expression rightOp = output.Pop();
                            // AndAlso and OrElse short-circuit, so for "A Or B" the manager is not
                            // asked about B when A is enabled.
                            Expression andExpression = Expression.AndAlso(leftOp, rightOp);
                            output.Push(andExpression);

                        } break;
                    case "Or":
                        {
                            Expression leftOp = output.Pop();
                            Expression rightOp = output.Pop();
                            Expression orExpression = Expression.OrElse(leftOp, rightOp);
                            output.Push(orExpression);
                        } break;
                    case "Not":
                        {
                            Expression operand = output.Pop();
                            Expression notExpression = Expression.Not(operand);
                            output.Push(notExpression);
                        } break;
                    default:
                        {
                            var invokeExp = Expression.Invoke(IsFeatureEnabledExpression, Expression.Constant(item));
                            output.Push(invokeExp);
                        } break;
                }
            }
            // Only the top of the output stack is used. An operator with too few operands makes
            // Pop throw InvalidOperationException. Operands left below the top, as from "A B" with
            // no operator, are dropped, so "A B" evaluates A alone.
            Expression value = output.Pop();
            var lambda = Expression.Lambda<Func<bool>>(value);
            bool returnValue = lambda.Compile()();
            return returnValue;
        }

        public bool Evaluate(string expression)
        {
            return Resolve(expression);
        }
    }
}

using System;
using System.Linq;
using System.Linq.Expressions;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Get and executes the conditions based on the received device status and applicationState
    /// </summary>
    public class ConditionManager : IConditionManager, IDisposable
    {
        #region Variables

        /// <summary>
        /// Conditions are read from the device's configuration once, at construction; later
        /// configuration changes are not seen.
        /// </summary>
        private IDevice _Device;

        private Section _ConditionSection = null;

        private ItemCollection _ItemsToRead;

        private string _ConditionSectionName = "conditionSection";

        protected ILogger _Log = new Util.Logger(NLog.LogManager.GetCurrentClassLogger());

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor to jsut initialize the conditionManager
        /// </summary>
        /// <param name="Device"></param>
        public ConditionManager(IDevice Device, ILogger logger)
        {
            this._Log = logger;
            this._ItemsToRead = new ItemCollection();
            this._Device = Device;

            // With no device configuration the condition section stays null, and IsConditionValid
            // then always returns false.
            if (_Device.FDADeviceConfiguration != null)
            {
                this._ConditionSection = _Device.FDADeviceConfiguration.GetSection(_ConditionSectionName);
            }
        }

        #endregion

        #region IConditionManager Members

        #region Public Methods

        /// <summary>
        /// Method called on Initial loading of HCF to set the condition values.
        /// </summary>
        public void InitializeConditions()
        {
            if (this._ConditionSection != null)
            {
                // Every child of the condition section must be a ConditionDefinition and each of
                // its children an ExpressionDefinition; any other type makes the foreach cast
                // throw.
                foreach (ConditionDefinition conditionDefn in this._ConditionSection.Children)
                {
                    foreach (ExpressionDefinition exprDefn in conditionDefn.Children)
                    {
                        ParseAndAddItemsToRead(exprDefn);
                        
                    }
                }

                if (_ItemsToRead.Count > 0)
                {
                    // The read is started without waiting for it; conditions evaluated before the
                    // response arrives may see null values and yield false.
                    _Device.ReadAsync(new OperationContext() {Priority = OperationPriority.WRITE },
                                      _ItemsToRead, delegate(ReadResponse readResult)
                                                        {
                                                            _Log.Debug("Result Received : " + readResult.ResultCollection.Count);
                                                        });
                }
            }            
        }

        /// <summary>
        /// Find the condition based on the name. Run the expression to see if the condition is valid or invalid.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsConditionValid(string name)
        {
            bool result = false;

            if (_ConditionSection != null)
            {
                ConditionDefinition conditionDefn = _ConditionSection.GetElement(name) as ConditionDefinition;
                // Only the first expression of a condition is evaluated; further children are
                // ignored. An unknown name makes conditionDefn null and the result stays false.
                if (conditionDefn != null)
                {
                    ExpressionDefinition childDefn = conditionDefn.Children.ElementAtOrDefault(0) as ExpressionDefinition;
                    result = RunExpression(childDefn);
                }

                _Log.Debug("IsConditionValid Name : " + name + " Result : " + result.ToString());
            }

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the varibales that are part of the Expression Definition
        /// </summary>
        /// <param name="exprDefn"></param>
        /// <returns></returns>
        private void ParseAndAddItemsToRead(ExpressionDefinition exprDefn)
        {
            // Walks the expression tree and registers only EnumEqual leaves. A leaf found among
            // the children is registered without looking at its own children.
            if(exprDefn is EnumEqualExprDefinition)
            {
                AddItemsToRead(exprDefn as ComparisonExpressionDefinition);
            }
            
            exprDefn.Children.ToList().ForEach(C =>
            {
                if (C is EnumEqualExprDefinition)
                {
                    AddItemsToRead(C as ComparisonExpressionDefinition);
                    return;
                }

                C.Children.ToList().ForEach(E => ParseAndAddItemsToRead(E as ExpressionDefinition));
            });
        }

        private void AddItemsToRead(ComparisonExpressionDefinition exprDefn)
        {
            string varName = string.Empty;

            if (exprDefn != null)
            {
                // DependsOn, when set, replaces VarName as the variable to read.
                if(exprDefn.DependsOn != null)
                {
                    varName = exprDefn.DependsOn;
                }
                else
                {
                    varName = exprDefn.VarName ;
                }

                // Duplicates are skipped so each variable is requested once per read.
                if (!_ItemsToRead.Contains(varName))
                {
                    _ItemsToRead.Add(new Item(varName)); 
                }
            }            
        }

        /// <summary>
        /// Creates the ExpressionTree and execute the functon returned
        /// </summary>
        /// <param name="expressionDefinition"></param>
        /// <returns></returns>
        private bool RunExpression(ExpressionDefinition expressionDefinition)
        {
            // Any failure, including a null expression from an unset variable, is logged and
            // treated as false.
            bool result = false;

            try
            {
                //Build the Expression based on the roots.
                Expression expressionBody = BuildExpression(expressionDefinition);

                //Build a lambda expression based on the expression body returned.
                Expression<Func<bool>> lambdaFunction = Expression.Lambda<Func<bool>>(expressionBody);

                //Compile the lambda expression.
                Func<bool> compiledFunction = lambdaFunction.Compile();

                //Call the compile function with the parameters.
                result = compiledFunction();
            }
            catch (Exception ex)
            {
                _Log.Error("Exception occured while executing the expression : " + expressionDefinition.Name + ex);
            }
            return result;
        }

        /// <summary>
        /// Helper Method to create an expression type.
        /// </summary>
        /// <param name="expressionDefn"></param>
        /// <returns></returns>
        private Expression BuildExpression(ExpressionDefinition expressionDefn)
        {
            Expression expression = null;
            // Only Or and EnumEqual are handled; any other definition type yields null, which
            // makes the enclosing build fail and the whole condition false.
            if (expressionDefn is OrExprDefinition)
            {
                expression = CreateOrExpression(expressionDefn as OrExprDefinition);
            }
            if (expressionDefn is EnumEqualExprDefinition)
            {
                expression = CreateEnumEqualExpression(expressionDefn as EnumEqualExprDefinition);
            }

            return expression;
        }

        /// <summary>
        /// Method that Creates the Or Expression
        /// </summary>
        /// <param name="expressionDefn"></param>
        /// <returns></returns>
        private Expression CreateOrExpression(OrExprDefinition expressionDefn)
        {
            // Or needs at least two children; children beyond the second are folded left, so A, B,
            // C becomes (A or B) or C.
            Expression expression = Expression.Or(
                                    BuildExpression(expressionDefn.Children.ElementAtOrDefault(0) as ExpressionDefinition),
                                    BuildExpression(expressionDefn.Children.ElementAtOrDefault(1) as ExpressionDefinition));
            if (expressionDefn.Children.Count > 2)
            {
                for (int iter = 2; iter < expressionDefn.Children.Count; iter++)
                {
                    expression = Expression.Or(expression, BuildExpression(expressionDefn.Children.ElementAtOrDefault(iter) as ExpressionDefinition));
                }
            }

            return expression;
        }

        /// <summary>
        /// Method that creates the EnumEqualExpression
        /// </summary>
        /// <param name="expressionDefn"></param>
        /// <returns></returns>
        private Expression CreateEnumEqualExpression(EnumEqualExprDefinition expressionDefn)
        {
            IVariable variable = _Device.GetOrCreateVariable(expressionDefn.VarName);
            // A variable with no value yet makes the whole condition false, because the null
            // expression cannot be built into the tree.
            if (variable.Value == null)
            {
                _Log.Debug("CreateEnumEqualExpression : variable " + variable.Name + " value is null. ");
                return null ;
            }
            string verificationState = variable.Value.ToString();
            Expression expression = Expression.Equal(Expression.Constant(Convert.ToString(expressionDefn.PreCondition)), Expression.Constant(verificationState));
            return expression;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispoe the ConditionManagerInstance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Implementation for the Dispose Pattern
        /// </summary>
        /// <param name="disposable"></param>
        protected virtual void Dispose(bool disposable)
        {
            // The condition section is owned and disposed here even though it was obtained from
            // the device configuration.
            if (disposable)
            {                
                if (this._ConditionSection != null)
                {
                    this._ConditionSection.Dispose();
                    this._ConditionSection = null;
                }

                if (this._ItemsToRead != null)
                {
                    this._ItemsToRead.Dispose();
                    this._ItemsToRead = null;
                }
            }
        }

        #endregion

        #endregion
    }
}

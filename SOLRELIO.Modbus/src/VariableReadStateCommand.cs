/*
 * Maps register-driven expressions to a named state. Each item's definition holds state entries,
 * each with an optional expression as its first child. GetReadCommandParameters collects the
 * registers that all these expressions use. Read evaluates the expressions in order and returns
 * the Value of the first one that is true, falling back to DefaultState. BuildExpression extends
 * the inherited bit logic with numeric constants, register operands, greater-than chains and
 * checks on a register's read status, all resolved from _modbusItemResultCollection while the tree
 * is built.
 */
using System;
using System.Linq;


using System.Linq.Expressions;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class VariableReadStateCommand : LogicalExpressionReadCommand
    {
        public VariableReadStateCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Returns the readcommand parameters
        /// </summary>
        /// <param name="itemsToRead">itemsToRead.</param>
        public override ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // Rebuilds the shared parameter list as the base class does, but walks every state's
            // expression, so the registers for all candidate states are requested.
            _ReadCommandParameters.Clear();
            foreach (Item item in itemsToRead)
            {
                try
                {
                    VariableReadStateCommandDefinition variableReadStateCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as VariableReadStateCommandDefinition;

                    if (variableReadStateCommandDefinition != null)
                    {
                        foreach (StateItemDefinition stateItemDefinition in variableReadStateCommandDefinition.Children)
                        {
                            // A state with no expression contributes no registers; in Read it can
                            // never match.
                            if (stateItemDefinition.Children.Count == 0)
                                continue;
                            ExpressionDefinition expressionDefinition = stateItemDefinition.Children.ElementAt(0) as ExpressionDefinition;
                            ParseExprnAndAddModbusItem(expressionDefinition); 
                        }
                    }
                    else
                    {
                        _Log.Error(String.Format("{0}{1}{2}", 
                            "LogicalExpressionReadCommand::",
                            "GetModbusItemCollection: ",
                            "ModbusCompositeBoolDataItemDefinition is not found for " +
                            item.Name));
                    }
                }
                catch (ConfigurationException e)
                {
                    _Log.Exception("Configuration Exception in GetReadCommandParameters", e);
                }
            }

            return _ReadCommandParameters;
        }


        /// <summary>
        /// Returns Good as the server status; per-item outcome travels in the values and
        /// diagnostics collections.
        /// </summary>
        public override StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode serverStatus = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection(itemsToRead.Count);
            foreach(Item item in itemsToRead)
            {
                ItemValueResult result = null;
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo { StatusCode = StatusCode.Bad };
                try
                {
                    VariableReadStateCommandDefinition variableReadStateCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name)
                                                    as VariableReadStateCommandDefinition;

                    if (variableReadStateCommandDefinition != null)
                    {
                        // States are tried in configuration order and the first whose expression
                        // evaluates to true wins, so an earlier state takes precedence when
                        // several are true.
                        foreach (StateItemDefinition stateItemDefinition in variableReadStateCommandDefinition.Children)
                        {
                            if (stateItemDefinition.Children.Count > 0)
                            {
                                result = RunExpression(stateItemDefinition.Children.ElementAt(0) as ExpressionDefinition);
                                // A failed expression comes back Bad with a null Value and is
                                // passed over, just like a false one.
                                if (result.Value != null)
                                {
                                    if (Convert.ToBoolean(result.Value) == true)
                                    {
                                        // The state's configured Value replaces the boolean, and
                                        // the Good status is copied to the diagnostic, which marks
                                        // the item as matched for the check below.
                                        result.Value = stateItemDefinition.Value;
                                        diagnosticInfo.StatusCode = result.StatusCode;
                                        break;
                                    }
                                }
                            }
                        }

                        // If no state has children, result is still null here, the
                        // NullReferenceException is caught by the general handler and the item
                        // gets a Bad result.
                        result.Name = item.Name;

                        // If no state matches (diagnosticInfo is still Bad), the configured default
                        // state is the value; with none configured the item has no value and is Bad.
                        if (!StatusCode.IsGood(diagnosticInfo.StatusCode))
                        {
                            result.Value = null;
                            // Only the last evaluated state decides whether the default applies.
                            // If state A is false and state B fails, result is B's Bad result, and
                            // the item stays Bad with no value even when DefaultState is set. If A
                            // fails and B is false, result is Good, and DefaultState becomes the
                            // value.
                            if (String.IsNullOrEmpty(variableReadStateCommandDefinition.DefaultState))
                                result.StatusCode = StatusCode.Bad;
                            else if (StatusCode.IsGood(result.StatusCode))
                                result.Value = variableReadStateCommandDefinition.DefaultState;
                            diagnosticInfo.StatusCode = result.StatusCode;
                        }
                    }
                    else
                    {
                        _Log.Error(String.Format("{0}{1}{2}",
                            "VariableReadStateCommand::",
                            "Read: VariableReadStateCommandDefinition is not defined for ",
                            item.Name));
                        result = new ItemValueResult { StatusCode = StatusCode.Bad, Name = item.Name };
                    }
                }
                catch (ConfigurationException e)
                {
                    // result may already hold a state result from the loop; it is reused, keeping
                    // its value but taking the exception's status and diagnostics.
                    _Log.Exception("Configuration Exception while Read:VariableReadStateCommand", e);
                    // Error in Configuration.
                    if (result == null)
                    {
                        result = new ItemValueResult { Name = item.Name };
                    }
                    result.StatusCode = e.StatusCode;
                    diagnosticInfo = e.DiagnosticInfo;
                }
                catch (Exception e)
                {
                    // Other exceptions, such as the null result described above, leave
                    // diagnosticInfo Bad; a result that already exists keeps its own status.
                    _Log.Exception("Exception Captured", e);
                    if (result == null)
                    {
                        result = new ItemValueResult { StatusCode = StatusCode.Bad, Name = item.Name };
                    }
                }
                finally
                {
                    // At end we would always manage to set value and diagnostics.
                    // Context related error like bad register fails would have been captured in the above result construction.
                    diagnosticInfoCollection.Add(diagnosticInfo); // to DP or itemResult
                    // One value and one diagnostic are always added per item, so both
                    // collections stay aligned with itemsToRead by position.
                    values.Add(result);       // to DP
                }
            }

            return serverStatus;
        }

        /// <summary>
        /// A register with no result yields Bad instead of throwing, so a status expression can
        /// test for a failed or missing read. Both sides are compared as text from
        /// Convert.ToString, so the configured Status must match the text a StatusCode produces.
        /// </summary>
        private Expression CreateVariableStatusExpression(VariableReadStatusExpressionDefinition statusExprn)
        {
            StatusCode status = GetVaribleReadStatus(statusExprn);
            if (status == null)
            {
                // probably the argument to expression was not defined.
                throw new Exception(String.Format("{0}{1}",
                    "VariableReadStateCommand::CreateCompareExpression: ",
                    "ComparisionExpressionDefinition " + statusExprn.Register + " value is null"));
            }

            return Expression.Equal(Expression.Constant(Convert.ToString(status)), Expression.Constant(Convert.ToString(statusExprn.Status)));
        }

        private Expression CreateConstantExpression(ConstantExprDefinition constExprn)
        {
            if (constExprn.ConstantValue == null)
            {
                throw new Exception(String.Format("{0}{1}",
                    "VariableReadStateCommand::CreateConstantExpression: ",
                    "ConstantExprDefinition " + constExprn.Name + " value is null"));
            }
            return Expression.Constant(Convert.ToDouble(constExprn.ConstantValue));
        }

        private Expression CreateOperandExpression(OperandExpressionDefinition operandExprn)
        {
            object value = GetValue(operandExprn);
            if (value == null)
            {
                // probably the argument to expression was not defined.
                throw new Exception(String.Format("{0}{1}",
                    "VariableReadStateCommand::CreateOperandExpression: ",
                    "OperandExpressionDefinition " + operandExprn.Register + " value is null"));
            }

            // Converts whatever host type GetValue returns to double, so it can be compared with
            // constants and other operands.
            return Expression.Constant(Convert.ToDouble(value));
        }

        private Expression CreateGreaterThanExpression(GreaterThanExprDefinition greaterThanExprn)
        {
            // Fewer than two children make IsValidExpression throw. The finished node is bool, so
            // it can sit under the inherited And, Or and Not nodes.
            Expression greaterThanExpression = null;
            if (!IsValidExpression(greaterThanExprn))
                return greaterThanExpression;

            // Three or more children are chained left to right: with children a, b, c this builds
            // (a > b) & (b > c).
            greaterThanExpression = Expression.GreaterThan(BuildExpression(greaterThanExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition), BuildExpression(greaterThanExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition));

            // if expression has more than two parameters
            if (greaterThanExprn.Children.Count > 2)
            {
                for (int index = 2; index < greaterThanExprn.Children.Count; index++)
                {
                    greaterThanExpression = Expression.And(greaterThanExpression, Expression.GreaterThan(BuildExpression(greaterThanExprn.Children.ElementAtOrDefault(index - 1) as ExpressionDefinition), BuildExpression(greaterThanExprn.Children.ElementAtOrDefault(index) as ExpressionDefinition)));
                }
            }

            return greaterThanExpression;
        }

        private Expression CreateGreaterThanorEqualtoExprDefinition(GreaterThanorEqualtoExprDefinition greaterThanorEqualtoExprn)
        {
            Expression greaterThanorEqualtoExpression = null;
            if (!IsValidExpression(greaterThanorEqualtoExprn))
                return greaterThanorEqualtoExpression;

            greaterThanorEqualtoExpression = Expression.GreaterThanOrEqual(BuildExpression(greaterThanorEqualtoExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition), BuildExpression(greaterThanorEqualtoExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition));
            if (greaterThanorEqualtoExprn.Children.Count > 2)
            {
                for (int index = 2; index < greaterThanorEqualtoExprn.Children.Count; index++)
                {
                    greaterThanorEqualtoExpression = Expression.And(greaterThanorEqualtoExpression, Expression.GreaterThanOrEqual(BuildExpression(greaterThanorEqualtoExprn.Children.ElementAtOrDefault(index - 1) as ExpressionDefinition), BuildExpression(greaterThanorEqualtoExprn.Children.ElementAtOrDefault(index) as ExpressionDefinition)));
                }
            }

            return greaterThanorEqualtoExpression;
        }

        /// <summary>
        /// Tries the inherited node types first and only looks at its own types when the base
        /// returns null. The inherited And, Or and Not builders call BuildExpression virtually, so
        /// nodes from both sets can nest inside each other, for example And(GreaterThan(operand,
        /// constant), BitEqual).
        /// </summary>
        protected override System.Linq.Expressions.Expression BuildExpression(ExpressionDefinition exprn)
        {
            Expression expression = base.BuildExpression(exprn);
            if (expression == null)
            {
                if (exprn is ConstantExprDefinition)
                {
                    expression = CreateConstantExpression(exprn as ConstantExprDefinition);
                }
                else if (exprn is GreaterThanExprDefinition)
                {
                    expression = CreateGreaterThanExpression(exprn as GreaterThanExprDefinition);
                }
                else if (exprn is OperandExpressionDefinition)
                {
                    expression = CreateOperandExpression(exprn as OperandExpressionDefinition);
                }
                else if (exprn is VariableReadStatusExpressionDefinition)
                {
                    expression = CreateVariableStatusExpression(exprn as VariableReadStatusExpressionDefinition);
                }
            }

            return expression;
        }
        

        private object GetValue(ComparisionExpressionDefinition operandExprn)
        {
            // Uses the same lookup as GetBitValue. A missing result, a null value or a value that
            // is not byte[] throws, which RunExpression turns into a Bad result for that state.
            ModbusItemValueResult modbusItemValueResult = _modbusItemResultCollection.Where(I => ((ConfigurationElement)I.Tag).Name == operandExprn.Register).FirstOrDefault();
            // value == null ---> register not read.
            if (modbusItemValueResult == null ||
                modbusItemValueResult.Value == null ||
                !(modbusItemValueResult.Value is byte[]))
            {
                throw new Exception(String.Format("{0}{1}{2}",
                    "VariableReadStateCommand::GetValue: ",
                    "Failed to read register ",
                    operandExprn.Register + " "));
            }

            // One-byte operands reverse the register bytes so the low byte comes first; longer
            // operands keep register order. For example, register bytes 0x12, 0x34 with Length 1
            // give 0x34 for Index 0 and 0x12 for Index 1; with Length 2 and Index 0 they stay
            // 0x12, 0x34.
            byte[] bytes = operandExprn.Length < 2 ? (modbusItemValueResult.Value as byte[]).Reverse().ToArray<Byte>() : modbusItemValueResult.Value as byte[];

            byte[] buffer = new byte[operandExprn.Length];
            // Index 0 starts copying at byte 0 and any other Index starts at byte 1.
            int start = operandExprn.Index == 0 ? 0 : 1;
            // A Length that runs past the end of the bytes makes Buffer.BlockCopy throw.
            Buffer.BlockCopy(bytes, start, buffer, 0, operandExprn.Length);

            // returns according to host value type.
            // It is assumed that there could be different size types 
            // and there could be additional logic for pack, unpacks.
            return GetHostValue(buffer, operandExprn.Type);
        }

        /// <summary>
        /// Returns the stored status of the register's first matching result, or Bad when there is
        /// none.
        /// </summary>
        private StatusCode GetVaribleReadStatus(VariableReadStatusExpressionDefinition operandExprn)
        {
            StatusCode modbusItemValueResult = (StatusCode) StatusCode.Bad.Code;
            ModbusItemValueResult modbusItemResult = _modbusItemResultCollection.Where(I => ((ConfigurationElement)I.Tag).Name == operandExprn.Register).FirstOrDefault();
            if (modbusItemResult != null)
            {
                modbusItemValueResult = modbusItemResult.StatusCode;
               
            }

            return modbusItemValueResult;
        }
    }
}

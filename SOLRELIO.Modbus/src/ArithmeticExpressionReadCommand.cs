/*
 * Evaluates configured arithmetic and comparison expressions over Modbus register values and
 * returns each result as an item value. Read looks up each item's definition, takes its first
 * child as the root and hands it to RunExpression. RunExpression calls BuildExpression to turn the
 * definition tree into a LINQ expression tree, then compiles it to a delegate and runs it.
 * BuildExpression picks a Create method by definition type, and each operator method calls
 * BuildExpression on its children, so the tree is built recursively. Operand leaves take their
 * bytes from the inherited register result collection through GetValue, so those results must
 * already be present before Read runs.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using SOLRELIO.Data;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;

using SOLRELIO.Configuration;


namespace SOLRELIO.Modbus
{
    public class ArithmeticExpressionReadCommand : LogicalExpressionReadCommand
    {
        public ArithmeticExpressionReadCommand(IModbusDataSource datasource, SOLRELIO.Util.ILogger logger): base(datasource, logger)
        {
           
        }

        /// <summary>
        /// Read
        /// </summary>
        public override Common.StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // The overall status starts Good and is replaced only by error codes, so a later Good
            // item never hides an earlier failure.
            StatusCode status = StatusCode.Good;
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();

            foreach (var itemToRead in itemsToRead)
            {
                ItemValueResult resultItemValue = null;
                // Each item's diagnostic starts Bad and is raised to the result's own code only
                // after its expression has run.
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo() { StatusCode = Common.StatusCode.Bad.Code };

                try
                {
                    // The first child of the command definition is taken as the root expression.
                    // If the definition is not a LogicalExpressionCommandDefinition, def is null
                    // and the item gets a Bad result.
                    var def = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as LogicalExpressionCommandDefinition;
                    if (def == null)
                    {
                        resultItemValue = new ItemValueResult() { StatusCode = Common.StatusCode.Bad.Code, Name = itemToRead.Name };
                        status = resultItemValue.StatusCode;
                        // continue still runs the finally block, so this Bad result and the Bad
                        // diagnostic are added for the item.
                        continue;
                    }
                    // Get expression
                    var expression = def.Children.ElementAtOrDefault(0) as ExpressionDefinition;

                    // Run expression 
                    resultItemValue = RunExpression(expression);

                    // Assign original item name, i.e. for write operations the ItemIdentifier.Name might be a 
                    // misleading id
                    resultItemValue.Name = itemToRead.Name;

                    // Update status code, etc...
                    diagnosticInfo.StatusCode = resultItemValue.StatusCode;

                    if (StatusCode.IsError(resultItemValue.StatusCode)) //Guard against a reported good status code masking an error
                        status = resultItemValue.StatusCode;
                }
                catch (ConfigurationException cfgEx)
                {
                    diagnosticInfo = cfgEx.DiagnosticInfo;//this retrievies the right definition of the exception
                    resultItemValue = new ItemValueResult() { StatusCode = Common.StatusCode.Bad.Code, Name = itemToRead.Name };
                    // This path records a Bad item and the exception's diagnostic but leaves the
                    // overall status as it was.
                    _Log.Exception("Problem Reading value in itemsToRead as set as Configuration", cfgEx);
                }
                finally
                {
                    // The finally block runs after success, continue and catch, so each item adds
                    // one value and one diagnostic in input order; an exception of another type
                    // still adds them before it leaves Read.
                    values.Add(resultItemValue);
                    diagnosticInfoCollection.Add(diagnosticInfo);
                }
            }

            // The last error code seen wins: for results Good, Bad A, Good, Bad B this returns Bad
            // B; with no error, or no items, it returns Good.
            return status;
        }

        /// <summary>
        /// CreateAddExpression
        /// </summary>
        private Expression CreateAddExpression(AddExprDefinition addExprDefinition)
        {
            Expression expression = null;

            if (!IsValidExpression(addExprDefinition))
            {
                // A null return makes the enclosing Expression call, or RunExpression's
                // Expression.Convert, throw ArgumentNullException, which RunExpression logs and
                // turns into a Bad result.
                return expression;
            }
            // Children are folded from the left: 2, 3, 4 gives (2 + 3) + 4 = 9. If a definition
            // with fewer than two children gets past IsValidExpression, ElementAtOrDefault yields
            // null, BuildExpression returns null for it and Expression.Add throws.
            expression = Expression.Add(BuildExpression((addExprDefinition.Children.ElementAtOrDefault(0) as ExpressionDefinition)), BuildExpression((addExprDefinition.Children.ElementAtOrDefault(1) as ExpressionDefinition)));

            if (addExprDefinition.Children.Count > 2)
            {
                for (int exprNumber = 2; exprNumber < addExprDefinition.Children.Count; exprNumber++)
                {
                    expression = Expression.Add(expression, BuildExpression((addExprDefinition.Children.ElementAtOrDefault(exprNumber) as ExpressionDefinition)));
                }
            }
            return expression;
        }

        /// <summary>
        /// CreateSubtractExpression
        /// </summary>
        private Expression CreateSubtractExpression(SubtractExprDefinition subtractExpression)
        {

            Expression expression = null;

            if (!IsValidExpression(subtractExpression))
            {
                return expression;
            }
            // Left fold as in CreateAddExpression: 100, 10, 5 gives (100 - 10) - 5 = 85, not 100 -
            // (10 - 5).
            expression = Expression.Subtract(BuildExpression((subtractExpression.Children.ElementAtOrDefault(0) as ExpressionDefinition)), BuildExpression((subtractExpression.Children.ElementAtOrDefault(1) as ExpressionDefinition)));

            if (subtractExpression.Children.Count > 2)
            {
                for (int exprNumber = 2; exprNumber < subtractExpression.Children.Count; exprNumber++)
                {
                    expression = Expression.Subtract(expression, BuildExpression((subtractExpression.Children.ElementAtOrDefault(exprNumber) as ExpressionDefinition)));
                }
            }
            return expression;
        }

        /// <summary>
        /// CreateMultiplyExpression 
        /// </summary>
        private Expression CreateMultiplyExpression(MultiplyExprDefinition multiplyExprn)
        {

            Expression expression = null;

            if (!IsValidExpression(multiplyExprn))
            {
                return expression;
            }
            // Left fold of products: 2, 3, 4 gives (2 * 3) * 4 = 24.
            expression = Expression.Multiply(BuildExpression((multiplyExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition)), BuildExpression((multiplyExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition)));

            if (multiplyExprn.Children.Count > 2)
            {
                for (int exprNumber = 2; exprNumber < multiplyExprn.Children.Count; exprNumber++)
                {
                    expression = Expression.Multiply(expression, BuildExpression((multiplyExprn.Children.ElementAtOrDefault(exprNumber) as ExpressionDefinition)));
                }
            }
            return expression;
        }

        /// <summary>
        /// CreateDivideExpression
        /// </summary>
        private Expression CreateDivideExpression(DivideExprDefinition divideExprn)
        {

            Expression expression = null;

            if (!IsValidExpression(divideExprn))
            {
                return expression;
            }
            // Left fold: 100, 10, 5 gives (100 / 10) / 5 = 2. Operands are doubles, so a zero
            // divisor yields infinity or NaN rather than an exception, and RunExpression turns NaN
            // into 0.
            expression = Expression.Divide(BuildExpression((divideExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition)), BuildExpression((divideExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition)));

            if (divideExprn.Children.Count > 2)
            {
                for (int exprNumber = 2; exprNumber < divideExprn.Children.Count; exprNumber++)
                {
                    expression = Expression.Divide(expression, BuildExpression((divideExprn.Children.ElementAtOrDefault(exprNumber) as ExpressionDefinition)));
                }
            }
            return expression;
        }

        /// <summary>
        /// CreateOperandExpression 
        /// </summary>
        private Expression CreateOperandExpression(OperandExpressionDefinition operandExprn)
        {

            object value = GetValue(operandExprn);

            // GetValue throws for a missing or non-byte register result, so this check only
            // catches a null from GetHostValue.
            if (value == null)
            {
                throw new Exception(string.Format("ArithmeticExpressionReadCommand::CreateOperandExpression: OperandExpressionDefinition {0} value is null", operandExprn.Register));
            }

            // Every operand becomes a double constant, so arithmetic runs in floating point
            // whatever the register type, and the register value is fixed into the tree when it is
            // built, not when the delegate runs.
            return Expression.Constant(Convert.ToDouble(value));
        }

        /// <summary>
        /// CreateConstantExpression
        /// </summary>
        private Expression CreateConstantExpression(ConstantExprDefinition constExprn)
        {
            if (constExprn.ConstantValue == null)
            {
                throw new Exception(string.Format("ArithmeticExpressionReadCommand::BuildExpression: CreateConstantExpression {0} value is null", constExprn.Name));
            }

            return Expression.Constant(Convert.ToDouble(constExprn.ConstantValue));
        }

        private Expression CreateGreaterThanExpression(GreaterThanExprDefinition greaterThanExprn)
        {
            Expression expression = null;

            if (!IsValidExpression(greaterThanExprn))
            {
                return expression;
            }
            // More than two children are chained: with children a, b, c this builds
            // (a > b) & (b > c).
            expression = Expression.GreaterThan(BuildExpression((greaterThanExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition)), BuildExpression((greaterThanExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition)));

            if (greaterThanExprn.Children.Count > 2)
            {
                for (int exprNumber = 2; exprNumber < greaterThanExprn.Children.Count; exprNumber++)
                {
                    // Each extra child is compared with its left neighbour and joined by
                    // Expression.And, which on bools is a logical and that evaluates both sides:
                    // 5, 3, 1 gives true and 5, 3, 4 gives false. The neighbour is built a second
                    // time here, so its operand is looked up again.
                    expression = Expression.And(expression, Expression.GreaterThan(BuildExpression((greaterThanExprn.Children.ElementAtOrDefault(exprNumber - 1) as ExpressionDefinition)), BuildExpression((greaterThanExprn.Children.ElementAtOrDefault(exprNumber) as ExpressionDefinition))));
                }
            }
            return expression;
        }

        private Expression CreateGreaterThanorEqualtoExprDefinition(GreaterThanorEqualtoExprDefinition greaterThanorEqualtoExprn)
        {
            Expression expression = null;

            if (!IsValidExpression(greaterThanorEqualtoExprn))
            {
                return expression;
            }
            // Same chaining with greater-or-equal: 3, 3, 2 gives (3 >= 3) & (3 >= 2) = true.
            expression = Expression.GreaterThanOrEqual(BuildExpression((greaterThanorEqualtoExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition)), BuildExpression((greaterThanorEqualtoExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition)));

            if (greaterThanorEqualtoExprn.Children.Count > 2)
            {
                for (int exprNumber = 2; exprNumber < greaterThanorEqualtoExprn.Children.Count; exprNumber++)
                {
                    expression = Expression.And(expression, Expression.GreaterThanOrEqual(BuildExpression((greaterThanorEqualtoExprn.Children.ElementAtOrDefault(exprNumber - 1) as ExpressionDefinition)), BuildExpression((greaterThanorEqualtoExprn.Children.ElementAtOrDefault(exprNumber) as ExpressionDefinition))));
                }
            }
            return expression;
        }

        /// <summary>
        /// Dispatches on the runtime type in the listed order; a null or any other definition type
        /// returns null, which fails later and gives a Bad result through RunExpression.
        /// </summary>
        protected override Expression BuildExpression(ExpressionDefinition exprn)
        {
            Expression expression = null;

            if (exprn is OperandExpressionDefinition)
            {

                expression = CreateOperandExpression(exprn as OperandExpressionDefinition);

            }
            else if (exprn is ConstantExprDefinition)
            {

                expression = CreateConstantExpression(exprn as ConstantExprDefinition);

            }
            else if (exprn is AddExprDefinition)
            {

                expression = CreateAddExpression(exprn as AddExprDefinition);

            }
            else if (exprn is SubtractExprDefinition)
            {

                expression = CreateSubtractExpression(exprn as SubtractExprDefinition);

            }
            else if (exprn is MultiplyExprDefinition)
            {

                expression = CreateMultiplyExpression(exprn as MultiplyExprDefinition);

            }
            else if (exprn is DivideExprDefinition)
            {

                expression = CreateDivideExpression(exprn as DivideExprDefinition);

            }
            else if (exprn is GreaterThanExprDefinition)
            {

                expression = CreateGreaterThanExpression(exprn as GreaterThanExprDefinition);

            }
            else if (exprn is GreaterThanorEqualtoExprDefinition)
            {

                expression = CreateGreaterThanorEqualtoExprDefinition(exprn as GreaterThanorEqualtoExprDefinition);

            }
            return expression;
        }
        /// <summary>
        /// RunExpression
        /// </summary>
        protected override ItemValueResult RunExpression(ExpressionDefinition expressionDefinition)
        {
            // The result starts Good with a timestamp taken when evaluation begins; only a thrown
            // exception lowers the status.
            ItemValueResult resultItemValue = new ItemValueResult() { StatusCode = Common.StatusCode.Good.Code, Timestamp = DateTime.Now, TimestampSpecified = true, QualitySpecified = false };
            try
            {
                Expression expr = BuildExpression(expressionDefinition);
                // Boxing to object lets one Func<object> return either a double from arithmetic or
                // a bool from a comparison root.
                var block = Expression.Convert(expr, typeof(object));
                // The tree is built and compiled again on every call, so operand values reflect
                // the register results present at that moment.
                var binderLambda = Expression.Lambda<Func<object>>(block).Compile();
                var result = binderLambda.Invoke();

                resultItemValue.Value = result;
                // A NaN result, such as from 0 / 0, is replaced with 0; infinities are kept as
                // they are.
                if ((resultItemValue.Value != null) && (resultItemValue.Value != null) && (resultItemValue.Value.ToString() == "NaN"))
                {
                    resultItemValue.Value = 0;
                }
            }
            catch (Exception exp)
            {
                // Failures from GetValue, null children, failed conversions or operand types the
                // Expression factories reject all end here: logged, status Bad, Value left unset.
                _Log.Exception("Problem in Build or Run Expression :", exp);
                resultItemValue.StatusCode = Common.StatusCode.Bad.Code;
            }

            return resultItemValue;
        }

        /// <summary>
        /// GetValue
        /// </summary>
        private object GetValue(OperandExpressionDefinition operandExprn)
        {
            // Takes the first collected result whose tag name equals the operand's register; any
            // later result with the same name is ignored.
            ModbusItemValueResult modbusItemResult = _modbusItemResultCollection.Where(I => I.Tag.Name == operandExprn.Register).FirstOrDefault();

            if ((modbusItemResult == null) || (modbusItemResult.Value == null) || (!(modbusItemResult.Value is byte[])))
            {
                throw new Exception(string.Format("ArithmeticExpressionReadCommand::GetValue: Failed to read register {0} ", operandExprn.Register));
            }

            // Note: By design modbus registers are reversed.  This trips us up since our real world data is in the wrong order.
            // However, we can flip this back for the 2 byte register cases.  By doing this we can keep the offsets and length
            // in the configurations expected.
            byte[] registerBytes = operandExprn.Length < 2 ? (modbusItemResult.Value as byte[]).Reverse().ToArray() : (modbusItemResult.Value as byte[]);
            // With register bytes 12 34, the line above gives 34 12 for Length 1 and keeps 12 34
            // for Length 2 or more.
            byte[] operandBytes = new byte[operandExprn.Length];

            //Since this is reversed, we need to flip the offsets as well, 0 is basically highest offset
            int offsetBytes = operandExprn.Index == 0 ? 0 : 1;
            // Any non-zero Index maps to offset 1. With 34 12 and Length 1, Index 0 copies 34 and
            // Index 1 copies 12; with 12 34 and Length 2, Index 0 copies both, while Index 1 asks
            // for bytes past the end and Buffer.BlockCopy throws ArgumentException.
            Buffer.BlockCopy(registerBytes, offsetBytes, operandBytes, 0, operandExprn.Length);

            // The inherited GetHostValue turns the extracted bytes into a host value according to
            // the operand's Type.
            return GetHostValue(operandBytes, operandExprn.Type);
        }
    }
}

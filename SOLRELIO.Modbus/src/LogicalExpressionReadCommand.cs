/*
 * Evaluates configured boolean expressions over bits of Modbus registers. GetReadCommandParameters
 * walks each item's expression tree and collects, without duplicates, the register items that must
 * be read. Read then turns each item's tree into a LINQ expression, compiles it and runs it. Bit
 * values come from _modbusItemResultCollection, matched by the register name on each result's Tag,
 * so those registers must already have results there before Read runs. BuildExpression and
 * ParseExprnAndAddModbusItem are virtual, so a subclass can add its own node types.
 */
using System;
using System.Collections;
using System.Linq;

using System.Linq.Expressions;

using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class LogicalExpressionReadCommand : ReadCommand, IReadCommand
    {
        public LogicalExpressionReadCommand(IModbusDataSource datasource, ILogger logger)
            :base (datasource, logger)
        {
        }

        /// <summary>
        /// Returns the readcommand parameters
        /// </summary>
        /// <param name="itemsToRead">itemsToRead.</param>
        public override ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // _ReadCommandParameters is shared state rebuilt on each call, so registers from a
            // previous request are not carried into this one.
            _ReadCommandParameters.Clear();
            foreach (Item item in itemsToRead)
            {
                try
                {
                    LogicalExpressionCommandDefinition logicalExpressionCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) 
                                                    as LogicalExpressionCommandDefinition;

                    if (logicalExpressionCommandDefinition != null)
                    {
                        // Only the first child is used as the root of the expression tree.
                        ExpressionDefinition expressionDefinition = logicalExpressionCommandDefinition.Children.ElementAtOrDefault(0) as ExpressionDefinition;
                        ParseExprnAndAddModbusItem(expressionDefinition);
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
                    // it is assumed that Configuration Exception would be thrown 
                    // if Modbus configuration is messed up.
                    _Log.Exception("Error while Configuring in LogicalExpressionReadCommand", e);
                }
            }

            // Returns the field itself, not a copy, so the next call's Clear also empties the
            // collection the caller holds.
            return _ReadCommandParameters;
        }

        /// <summary>
        /// Returns the collection of values.
        /// </summary>
        /// <param name="context"> SessionContext Parameter should be uesed </param>
        /// <param name="itemsToRead">sub read requests.</param>
        /// <param name="values">read results.</param>
        public override StatusCode Read(OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // serverStatus is never changed, so Read always returns Good; each item's outcome is
            // carried only in values and diagnosticInfoCollection.
            StatusCode serverStatus = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection(itemsToRead.Count);
            foreach(Item item in itemsToRead)
            {
                ItemValueResult result = null;
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo { StatusCode = StatusCode.Bad };

                try
                {
                    LogicalExpressionCommandDefinition logicalExpressionCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) 
                                                    as LogicalExpressionCommandDefinition;
                    
                    // A missing or wrongly typed definition gives a Bad result.
                    if (logicalExpressionCommandDefinition == null)
                    {
                        result = new ItemValueResult { StatusCode = (StatusCode)StatusCode.Bad.Code, Name = item.Name };
                        // continue still runs the finally block, so the Bad result and the Bad
                        // diagnostic are added, and both collections stay aligned with itemsToRead
                        // by position.
                        continue;
                    }
                    ExpressionDefinition expressionDefinition = logicalExpressionCommandDefinition.Children.ElementAtOrDefault(0) as ExpressionDefinition;
                    // Evaluation errors do not reach this catch; RunExpression returns them as a
                    // Bad result with no value.
                    result = RunExpression(expressionDefinition);
                    // update Name since it is missing.

                    result.Name = item.Name;
                    diagnosticInfo.StatusCode = result.StatusCode;
                }
                catch (ConfigurationException e)
                {
                    _Log.Exception("Exception occured while calculating LogicalExpressionCommandDefinition", e);
                    diagnosticInfo = e.DiagnosticInfo;
                    result = new ItemValueResult { StatusCode = e.StatusCode, Name = item.Name };
                }
                finally
                {
                    values.Add(result);
                    diagnosticInfoCollection.Add(diagnosticInfo);
                }
            }

            return serverStatus;
        }

        /// <summary>
        /// Builds the tree, wraps it in a parameterless lambda and compiles it. Leaves are
        /// constants read while the tree is built, so the compiled delegate only combines fixed
        /// values. Any exception from building, compiling or evaluating is logged and leaves the
        /// result Bad with no value, for example from an unread register or a node with the wrong
        /// number of children.
        /// </summary>
        protected virtual ItemValueResult RunExpression(ExpressionDefinition expressionDefinition)
        {
            // always say bad so caller doesn't forget to check.
            ItemValueResult value = new ItemValueResult {StatusCode = (StatusCode)StatusCode.Bad.Code};

            try {
                Func<Boolean> e = Expression.Lambda<Func<Boolean>>(BuildExpression(expressionDefinition)).Compile();

                // evaluate the program.
                value.Value = e();
                value.StatusCode = (StatusCode)StatusCode.Good.Code;
                value.Timestamp = DateTime.Now;
                value.TimestampSpecified = true;
                value.QualitySpecified = false;
            } catch (Exception e) {
                _Log.Exception("Error Captured in RunExpression", e); 
            }

            return value;
        }

        /// <summary>
        /// Throws, rather than returning false, when there are fewer than two children, so the
        /// exception reaches RunExpression's catch; otherwise it returns true.
        /// </summary>
        protected bool IsValidExpression(ExpressionDefinition exprn)
        {
            if (exprn.Children.Count < 2)
            {
                throw new Exception(String.Format("{0}{1}{2}",
                    "LogicalExpressionReadCommand::",
                    "IsValidExpression: ",
                    "ExpressionDefinition " + exprn.Name + ", should have atleast two parameters"));
            }

            return true;
        }

        private Expression CreateAndExpression(AndExprDefinition andExprn)
        {
            Expression andExpression = null;
            if (!IsValidExpression(andExprn))
                return andExpression;

            // Folds the children left to right: children a, b and c give (a & b) & c. On bool
            // operands Expression.And is a logical AND that evaluates both sides.
            andExpression = Expression.And(BuildExpression(andExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition), BuildExpression(andExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition));

            // if expression has more than two parameters
            if (andExprn.Children.Count > 2)
            {
                for (int index = 2; index < andExprn.Children.Count; index++)
                {
                    andExpression = Expression.And(andExpression, BuildExpression(andExprn.Children.ElementAtOrDefault(index) as ExpressionDefinition));
                }
            }

            return andExpression;
        }

        /// <summary>
        /// Uses the same left fold as CreateAndExpression, but with Expression.Or: children a, b
        /// and c give (a | b) | c.
        /// </summary>
        private Expression CreateOrExpression(OrExprDefinition orExprn)
        {
            Expression orExpression = null;
            if (!IsValidExpression(orExprn))
                return orExpression;

            orExpression = Expression.Or(BuildExpression(orExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition), BuildExpression(orExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition));
            if (orExprn.Children.Count > 2)
            {
                for (int index = 2; index < orExprn.Children.Count; index++)
                {
                    orExpression = Expression.Or(orExpression, BuildExpression(orExprn.Children.ElementAtOrDefault(index) as ExpressionDefinition));
                }
            }

            return orExpression;
        }

        private Expression CreateNotExpression(NotExprDefinition notExprn)
        {
            // Accepts exactly one child; zero children, or two or more, throw.
            if (notExprn.Children.Count < 1  || notExprn.Children.Count > 1)
            { 
                throw new Exception(String.Format("{0}{1}{2}",
                "LogicalExpressionReadCommand::",
                "CreateNotExpression: ",
                "ExpressionDefinition " + notExprn.Name + ", should have only one parameter"));
            }

            return Expression.Not(BuildExpression(notExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition));
        }

        /// <summary>
        /// The bit is read now, while the tree is built. Without a PreCondition the node is the bit
        /// itself. With one, the node is true only when the bit equals the converted PreCondition.
        /// For example, bit 1 with a PreCondition that converts to false gives false.
        /// </summary>
        private Expression CreateBitEqualExpression(BitEqualExpressionDefinition bitEqualExprn)
        {
            Boolean value = GetBitValue(bitEqualExprn);

            if (bitEqualExprn.PreCondition == null)
                return Expression.Constant(value);

            return Expression.Equal(Expression.Constant(value), Expression.Constant(Convert.ToBoolean(bitEqualExprn.PreCondition)));
        }

        /// <summary>
        /// Dispatches on the node's runtime type and returns null for any type it does not know,
        /// which lets an override try its own types. The And, Or and Not builders call this virtual
        /// method for their children, so nested nodes also reach the override.
        /// </summary>
        protected virtual Expression BuildExpression(ExpressionDefinition elementDefinition)
        {
            Expression expression = null;
            if (elementDefinition is BitEqualExpressionDefinition)
            {
                expression = CreateBitEqualExpression(elementDefinition as BitEqualExpressionDefinition);
            }
            else if (elementDefinition is AndExprDefinition)
            {
                expression = CreateAndExpression(elementDefinition as AndExprDefinition);
            }
            else if (elementDefinition is OrExprDefinition)
            {
                expression = CreateOrExpression(elementDefinition as OrExprDefinition);
            }
            else if (elementDefinition is NotExprDefinition)
            {
                expression = CreateNotExpression(elementDefinition as NotExprDefinition);
            }

            return expression;
        }

        /// <summary>
        /// A comparison node is added directly. Each child that is a comparison is added; any other
        /// child is not added itself, but each of its children is recursed into. For example,
        /// And(Not(BitEqual r1), BitEqual r2) adds r1 by recursing into the Not's child, then adds
        /// r2 directly.
        /// </summary>
        protected virtual void ParseExprnAndAddModbusItem(ExpressionDefinition elementDefinition)
        {
            if (elementDefinition is ComparisionExpressionDefinition)
            {
                AddModbusItem(elementDefinition as ComparisionExpressionDefinition);
            }

            elementDefinition.Children.ToList().ForEach(C =>
            {
                if (C is ComparisionExpressionDefinition)
                {
                    AddModbusItem(C as ComparisionExpressionDefinition);
                }
                else
                {
                    // const will not have any children.
                    C.Children.ToList().ForEach(E =>
                    {
                        ParseExprnAndAddModbusItem(E as ExpressionDefinition);
                    });
                }
            });
        }

        protected void AddModbusItem(ComparisionExpressionDefinition bitExpression)
        {
            ModbusItem modbusItem = null;
            // The register name is looked up as a data item definition of its own; an unknown name
            // is logged and left out of the parameters.
            ModbusCommandDefinition dataItemDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitExpression.Register);
            if (dataItemDefinition != null)
            {
                modbusItem = new ModbusItem(dataItemDefinition);
            }
            else
            {
                _Log.Error(String.Format("{0}{1}{2}",
                    "LogicalExpressionReadCommand::",
                    "AddModbusItem: ",
                    "ModbusDataItemDefinition is not found for " + bitExpression.Register));
                return;
            }

            // An item whose Tag equals (==) one already present is not added again, so a register
            // named by several nodes or items is listed once.
            if (_ReadCommandParameters.Find(p => p.Tag == modbusItem.Tag) == null)
            {
                _ReadCommandParameters.Add(modbusItem);
            }
        }

        private bool GetBitValue(BitEqualExpressionDefinition bitExprn)
        {
            // Takes the first result whose Tag, cast to ConfigurationElement, has the register's
            // name; a Tag of any other type makes the cast throw.
            ModbusItemValueResult modbusItemValueResult = _modbusItemResultCollection.Where(I => ((ConfigurationElement)I.Tag).Name == bitExprn.Register).FirstOrDefault();
            // value == null ---> register not read.
            if (modbusItemValueResult == null || modbusItemValueResult.Value == null)
            {
                throw new Exception(String.Format("{0}{1}{2}",
                    "LogicalExpressionReadCommand::",
                    "GetBitValue: ",
                    "Failed to read register " + bitExprn.Register + " "));
            }

            // BitArray numbers bits from bit 0 of its first byte, so after the reversal index 0 is
            // the lowest bit of the last register byte. For example, with bytes 0x12, 0x34, index
            // 2 is bit 2 of 0x34, which is 1, and index 8 is bit 0 of 0x12, which is 0. A value
            // that is not byte[], or an index past the end, throws, and RunExpression turns that
            // into Bad.
            BitArray bitArray = new BitArray((modbusItemValueResult.Value as byte[]).Reverse().ToArray<byte>());

            // return the bit at the configured index.
            return bitArray.Get(bitExprn.Index);
        }
    }
}

/*
 * Turns a set of boolean expressions over single register bits into one integer data item.
 * GetReadCommandParameters walks each item's expression tree and collects the registers its bit
 * tests name, without duplicates. Read then looks those registers up in
 * _modbusItemResultCollection and, for each item, evaluates each top-level expression into one
 * bit. It packs the bits into a byte buffer, converts the buffer with the definition's
 * DeviceToHostConverter and applies an optional mask. The bit values are read while each
 * System.Linq.Expressions tree is built, so the compiled lambda only combines constants, and any
 * failure on the way marks the item Bad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Implements the class to read bit composite objects
    /// </summary>
    public class BitCompositeIntegerReadCommand : CompositeIntegerReadCommand
    {
        /// <summary>
        /// Creates an instace for BitCompositeIntegerReadCommand
        /// </summary>
        public BitCompositeIntegerReadCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        { }

        #region ICommand Methods

        /// <summary>
        /// Returns the collection of registers to read for the specified collection of items.
        /// </summary>
        /// <param name="itemsToRead">The collection of items to read.</param>
        /// <returns>The register collection to read.</returns>
        public override ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // Rebuilt from empty on every call, so registers collected for an earlier item set do
            // not stay in the list.
            _ReadCommandParameters.Clear();

            foreach (Item item in itemsToRead)
            {
                // An item without a definition is only logged at debug level and skipped. It adds
                // no registers, and Read later reports it Bad.
                ModbusCommandDefinition modbusDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name);
                if (modbusDataItemDef == null)
                {
                    _Log.Debug(string.Format("BitCompositeIntegerReadCommand::GetModbusItemCollection. ModbusCommandDefinition is not found for {0} ", item.Name));
                    continue;
                }

                // The foreach casts each top-level child to OrExprDefinition.
                // ParseExprnAndAddModbusItem then descends through that child to its comparison
                // leaves at any depth.
                foreach (OrExprDefinition elementDefinition in modbusDataItemDef.Children)
                {
                    ParseExprnAndAddModbusItem(elementDefinition);
                }
            }

            // The same collection instance is returned on every call, so the next call clears what
            // a caller holds.
            return _ReadCommandParameters;
        }

        /// <summary>
        /// Returns the requested item values for the specified collection of items.
        /// </summary>
        /// <param name="context">The context for the read operation.</param>
        /// <param name="itemsToRead">The collection of items to read.</param>
        /// <param name="values">Returns the values for the collection of items.</param>
        /// <param name="diagnosticInfoCollection">The diagnostic info collection</param>
        /// <returns>The status code for the read operation.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Starts Good and is overwritten by each error status met. The return value is
            // therefore the status of the last failing item, not a combination of all of them.
            StatusCode readResult = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            foreach (Item item in itemsToRead)
            {
                ItemValueResult value = null;
                // Defaults to Bad, so any path that leaves early still records a failure for the
                // item.
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Bad };
                try
                {
                    // The `as` cast makes a missing definition and a definition of another type
                    // fail the same way.
                    BitCompositeIntegerCommandDefinition definition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as BitCompositeIntegerCommandDefinition;
                    if (definition == null)
                    {
                        // The continue still passes through the finally block, so a Bad value
                        // carrying the item's name is added. The results stay aligned one-to-one
                        // with itemsToRead.
                        value = new ItemValueResult() { StatusCode = StatusCode.Bad.Code, Name = item.Name };
                        readResult = StatusCode.Bad;
                        continue;
                    }
                    value = GetItemValueResult(definition);
                    diagnosticInfo.StatusCode = value.StatusCode;

                    if (StatusCode.IsError(value.StatusCode))
                    {
                        readResult = value.StatusCode;
                    }
                }
                catch(ConfigurationException cEx)
                {
                    // The exception's own diagnostic info replaces the default, and readResult is
                    // left unchanged. This failure shows only in the per-item results. Other
                    // exception types are not caught here and leave the loop.
                    diagnosticInfo = cEx.DiagnosticInfo;
                    value = new ItemValueResult() { StatusCode = StatusCode.Bad.Code, Name = item.Name };
                    _Log.Exception("Exception occured while reading BitCompositeIntegerReadCommand",cEx);
                }
                finally
                {
                    // Runs for each handled outcome, so values and diagnosticInfoCollection get
                    // one entry per item, in request order.
                    values.Add(value);
                    diagnosticInfoCollection.Add(diagnosticInfo);
                }
            }
            return readResult;
        }

        /// <summary>
        /// Evaluates each top-level expression in order and stores its result as a bit on the
        /// definition, then builds the integer from those bits. BitItemDefinitions lives on the
        /// configuration object and is replaced on every read, so it holds only the bits of the
        /// latest read.
        /// </summary>
        private ItemValueResult GetItemValueResult(BitCompositeIntegerCommandDefinition compositeIntDataItemDef)
        {
            ItemValueResult valueResult=null;
            //initialize the BitItemDefinitions
            compositeIntDataItemDef.BitItemDefinitions = new List<BitItemDefinition>();

            //Run through each of the expression
            foreach (OrExprDefinition elementDefinition in compositeIntDataItemDef.Children)
            {
                // An expression that fails yields a null Value, and the whole item is then
                // reported as Bad.
                valueResult = this.RunExpression(elementDefinition);
                if (valueResult == null || valueResult.Value == null)
                {
                    return new ItemValueResult() { StatusCode = StatusCode.Bad.Code, Name = compositeIntDataItemDef.Name };
                }
                BitItemDefinition bitIntDataDefinition = new BitItemDefinition();
                bitIntDataDefinition.Name = elementDefinition.Name;
                // Stored as the bool's string form, "True" or "False", which
                // GetCompositeDataItemValueResult turns back into a bool with Convert.ToBoolean.
                bitIntDataDefinition.Value = valueResult.Value.ToString();
                compositeIntDataItemDef.BitItemDefinitions.Add(bitIntDataDefinition);
            }

            valueResult= GetCompositeDataItemValueResult(compositeIntDataItemDef);

            // A MaskValue of zero or less leaves the value whole. Example: a packed value of 13
            // (binary 1101) with MaskValue 6 (0110) gives 13 & 6 = 4.
            if (compositeIntDataItemDef.MaskValue > 0  && valueResult.Value!=null)
            {
                int value = Convert.ToInt32(valueResult.Value);
                valueResult.Value = value & compositeIntDataItemDef.MaskValue;
            }

            return valueResult;
        }

        /// <summary>
        /// Packs the stored bits into bytes so that the first bit definition lands in the lowest
        /// bit of the last byte of the buffer. The buffer is then handed to the converter.
        /// </summary>
        private ItemValueResult GetCompositeDataItemValueResult(BitCompositeIntegerCommandDefinition compositeIntDataItemDef)
        {
            ItemValueResult compositeDataItemValueResult = new ItemValueResult()
            {
                Timestamp = DateTime.Now,
                TimestampSpecified = true,
                QualitySpecified = false,
                Name = compositeIntDataItemDef.Name,
                StatusCode=StatusCode.Good.Code
            };

            int bitCount = compositeIntDataItemDef.BitItemDefinitions.Count;
            // The buffer length comes from GetBytesCount for this many bits. BitArray.CopyTo
            // throws if the buffer is shorter than the bits need.
            byte[] buffer = new byte[GetBytesCount(bitCount)];
            int i = 0;
            bool[] bitValues = new bool[bitCount];

            foreach (BitItemDefinition bitIntDataDefinition in compositeIntDataItemDef.BitItemDefinitions)
            {
                // An empty value is skipped without advancing i, so later bits would shift down
                // one place and the trailing slots would stay false. GetItemValueResult always
                // stores a non-empty string, so each entry is used in order.
                if (!string.IsNullOrEmpty(bitIntDataDefinition.Value))
                {
                    bitValues[i] = Convert.ToBoolean(bitIntDataDefinition.Value);
                    i++;
                }
            }
            // BitArray puts element 0 in the least significant bit of byte 0 and element 8 in the
            // least significant bit of byte 1. Example with 10 bits where only bits 0 and 9 are
            // true: CopyTo gives {0x01, 0x02}.
            System.Collections.BitArray bits = new System.Collections.BitArray(bitValues);
            bits.CopyTo(buffer, 0);
            //Swap the bytes since the byte order in bit array is other way around.
            if (buffer.Length > 1)
            {
                // Continuing the example, reversing gives {0x02, 0x01}: the last byte now holds
                // the lowest bits and the first byte the highest. A single byte needs no reversal.
                buffer = buffer.Reverse().ToArray();
            }
            // How these bytes become a number is decided by the definition's
            // DeviceToHostConverter.
            compositeDataItemValueResult.Value = GetHostValue(buffer, compositeIntDataItemDef.DeviceToHostConverter);
            return compositeDataItemValueResult;
        }

        /// <summary>
        /// Build the Expression using ElementDefinition
        /// </summary>
        /// <param name="elementDefinition">ElementDefinition parameter to build the Expression</param>
        /// <returns>Returns the built Expression</returns>
        protected virtual Expression BuildExpression(ExpressionDefinition elementDefinition)
        {
            Expression exprn=null;
            // Maps a definition node to an expression by its runtime type, testing BitEqual, And,
            // Or and Not in that order. Any other type yields null. The Expression factory that
            // receives the null throws ArgumentNullException, which RunExpression catches, leaving
            // the item Bad.
            if (elementDefinition is BitEqualExpressionDefinition)
            {
                exprn = CreateBitEqualExpression(elementDefinition as BitEqualExpressionDefinition);
            }
            else if (elementDefinition is AndExprDefinition)
            {
                exprn = CreateAndExpression(elementDefinition as AndExprDefinition);
            }
            else if (elementDefinition is OrExprDefinition)
            {
                exprn = CreateOrExpression(elementDefinition as OrExprDefinition);
            }
            else if (elementDefinition is NotExprDefinition)
            {
                exprn = CreateNotExpression(elementDefinition as NotExprDefinition);
            }

            return exprn;
        }

        private Expression CreateAndExpression(AndExprDefinition andExprn)
        {
            Expression bitdataExpnAnd = null;
            // IsValidExpression throws when there are fewer than two children instead of returning
            // false. The exception travels up to RunExpression.
            if (!IsValidExpression(andExprn)) { return bitdataExpnAnd; }

            // Children are combined left to right: children a, b, c, d give ((a And b) And c) And
            // d. On bool operands Expression.And is a non-short-circuit logical AND, and every
            // child is built, reading its bit, before anything is evaluated.
            bitdataExpnAnd = Expression.And(BuildExpression(andExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition),
                BuildExpression(andExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition));

            //If more Expression Children are defined, then chain the AND expression
            if (andExprn.Children.Count > 2)
            {
                for (int i = 2; i < andExprn.Children.Count; i++)
                {
                    bitdataExpnAnd = Expression.And(bitdataExpnAnd,
                        BuildExpression(andExprn.Children.ElementAtOrDefault(i) as ExpressionDefinition));
                }
            }
            return bitdataExpnAnd;
        }

        private Expression CreateOrExpression(OrExprDefinition orExprn)
        {
            Expression bitdataExpnOr = null;
            if (!IsValidExpression(orExprn)) { return bitdataExpnOr; }

            // Built the same way as the AND chain, combining children left to right with a
            // non-short-circuit logical OR.
            bitdataExpnOr = Expression.Or(BuildExpression(orExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition),
                BuildExpression(orExprn.Children.ElementAtOrDefault(1) as ExpressionDefinition));
            //If more Expression Children are defined, then chain the OR expression
            if (orExprn.Children.Count > 2)
            {
                for (int i = 2; i < orExprn.Children.Count; i++)
                {
                    bitdataExpnOr = Expression.Or(bitdataExpnOr,
                        BuildExpression(orExprn.Children.ElementAtOrDefault(i) as ExpressionDefinition));
                }
            }
            return bitdataExpnOr;
        }

        private Expression CreateNotExpression(NotExprDefinition notExprn)
        {
            // Exactly one child is accepted; zero children, or two or more, throw.
            if (notExprn.Children.Count < 1 || notExprn.Children.Count > 1)
            {
                throw new System.Exception(string.Format("LogicalExpressionReadCommand::CreateNotExpression: ExpressionDefinition {0}, should have only one parameter", notExprn.Name));
            }
            return Expression.Not(BuildExpression(notExprn.Children.ElementAtOrDefault(0) as ExpressionDefinition));
        }

        private Expression CreateBitEqualExpression(BitEqualExpressionDefinition bitEqualExprn)
        {
            // The bit is read while the tree is being built. The register's result must already be
            // in _modbusItemResultCollection when RunExpression is called.
            bool tempBool = GetBitValue(bitEqualExprn);

            // Without a PreCondition the node is just the bit. With one, the node is true when the
            // bit matches the PreCondition converted by Convert.ToBoolean. Example: bit 1 with a
            // PreCondition converting to false gives false, and bit 0 with the same PreCondition
            // gives true.
            if (bitEqualExprn.PreCondition == null)
            {
                return Expression.Constant(tempBool);
            }

            return Expression.Equal(Expression.Constant(tempBool),
                Expression.Constant(Convert.ToBoolean(bitEqualExprn.PreCondition)));
        }

        private bool GetBitValue(BitEqualExpressionDefinition bitExprn)
        {
            // Finds the register result by the Name of the ConfigurationElement held in its Tag,
            // and the first match wins. A missing result or a null value throws.
            ModbusItemValueResult value = _modbusItemResultCollection.Where(I => ((ConfigurationElement)I.Tag).Name == bitExprn.Register).FirstOrDefault();

            if (value == null || value.Value == null)
            {
                throw new System.Exception(string.Format("LogicalExpressionReadCommand::GetBitValue: Failed to read register {0} ", bitExprn.Register));
            }

            // The raw bytes are reversed before BitArray indexes them, so index 0 is the least
            // significant bit of the last byte. Example: bytes {0x12, 0x34} become {0x34, 0x12}.
            // Index 2 reads bit 2 of 0x34 (0011 0100), which is 1, and index 12 reads bit 4 of
            // 0x12 (0001 0010), also 1.
            BitArray bitReg = new BitArray((value.Value as byte[]).Reverse().ToArray());

            // An Index at or beyond the number of bits makes BitArray.Get throw
            // ArgumentOutOfRangeException.
            return bitReg.Get(bitExprn.Index);
        }

        private bool IsValidExpression(ExpressionDefinition exprn)
        {
            if (exprn.Children.Count < 2)
            {
                throw new System.Exception(string.Format("LogicalExpressionReadCommand::IsValidExpression: ExpressionDefinition {0}, should have atleast two parameters", exprn.Name));
            }
            return true;
        }

        #endregion ICommand Methods

        #region Protected Member Functions
        /// <summary>
        /// Parse the child definition if it is expression 
        /// </summary>
        /// <param name="elementDefinition">ElementDefinition parameter passed to the parser</param>
        protected virtual void ParseExprnAndAddModbusItem(ExpressionDefinition elementDefinition)
        {
            // Adds the node itself when it is a comparison, then each direct comparison child. For
            // any other child it recurses into that child's children, so each comparison in the
            // tree is reached whatever its depth.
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
                        C.Children.ToList().ForEach(E => ParseExprnAndAddModbusItem(E as ExpressionDefinition));
                    }
                });
        }

        /// <summary>
        /// Get the modbus item definition using Expression and add it to ModbusItem Collection
        /// </summary>
        /// <param name="bitExpression">ExpressionDefinition to get the modbus item definition</param>
        protected void AddModbusItem(ComparisionExpressionDefinition bitExpression)
        {
            ModbusItem modbusItem = null;
            // Register names a data item definition. An unknown register is logged and skipped
            // here, and GetBitValue then throws for it during Read.
            ModbusCommandDefinition modbusItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitExpression.Register);
            if (modbusItemDef != null)
            {
                modbusItem = new ModbusItem(modbusItemDef);
            }
            else
            {
                _Log.Error(string.Format("LogicalExpressionReadCommand::AddModbusItem: ModbusDataItemDefinition is not found for {0}", bitExpression.Register));
                return;
            }

            //Remove the duplicate modbus item
            if (_ReadCommandParameters.Find(p => p.Tag == modbusItem.Tag) == null)
            {
                // Matching on Tag means a register used by several bit tests or items is added,
                // and read, only once.
                _ReadCommandParameters.Add(modbusItem);
            }
        }

        /// <summary>
        /// Run the expression and get the ItemValueResult using the BitOperationExpression
        /// </summary>
        /// <param name="expressionDefinition">ExpressionDefinition parameter to run the expression</param>
        /// <returns>Returns the ItemValueResult</returns>
        protected virtual ItemValueResult RunExpression(ExpressionDefinition expressionDefinition)
        {
            // Any failure while building, compiling or running the tree is logged below. The
            // method then returns this Bad result with a null Value and no Name.
            ItemValueResult valueResult = new ItemValueResult() { StatusCode = StatusCode.Bad.Code };
            try
            {
                // The tree is wrapped as a parameterless lambda returning bool and compiled again
                // on every call; nothing is cached.
                Expression<Func<bool>> exprnLambda = Expression.Lambda<Func<bool>>(BuildExpression(expressionDefinition));
                Func<bool> exprn = exprnLambda.Compile();
                bool temp = exprn();
                valueResult.Value = temp;
                valueResult.StatusCode = StatusCode.Good.Code;
                valueResult.Timestamp = DateTime.Now;
                valueResult.TimestampSpecified = true;
                valueResult.QualitySpecified = false;
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception occured in RunExpression", ex);
            }
            return valueResult;
        }
        #endregion Protected Member Functions
    }
}

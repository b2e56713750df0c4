/*
 * Turns one status word into boolean failure flags. Read fetches the item KDVFailureStatus through
 * the data source and converts it to Int16. For each requested item it uses the Value of the
 * matching reply tag as a bit number and returns true when that bit is set. Every flag takes the
 * status code of the status-word read, and both Write overloads throw NotImplementedException.
 */
using System;

using SOLRELIO.Network;

namespace SOLRELIO.HART
{
    class KDVFailurebitsReadHartCommand : HartCommand
    {
        /// <summary>
        /// Only the logger is set here; Read also uses _Tag and _HartDataSource, which this
        /// constructor does not assign itself.
        /// </summary>
        public KDVFailurebitsReadHartCommand(SOLRELIO.Util.ILogger logger):base(logger)
        {
            _Log = logger;
        }
        public KDVFailurebitsReadHartCommand(
            IDataSource dataSource, 
            HartCommandDefinition tag, 
            HartConfiguration config, 
            IChannel channel, 
            SOLRELIO.Util.ILogger logger) :
            base(dataSource, tag, config, channel, logger)
        {
        }
        public override SOLRELIO.Common.StatusCode Read(
            SOLRELIO.Common.OperationContext context, 
            SOLRELIO.Data.ItemCollection itemsToRead, 
            out SOLRELIO.Data.ItemValueResultCollection values,
            out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(context, "context");
            SOLRELIO.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            
            SOLRELIO.Common.StatusCode result = SOLRELIO.Common.StatusCode.Good;
            values = new SOLRELIO.Data.ItemValueResultCollection();
            diagnosticInfoCollection = null;
            SOLRELIO.Data.ItemValueResult valueResultKDV = new SOLRELIO.Data.ItemValueResult();
            SOLRELIO.Common.DiagnosticInfo diagnosticInfo = new SOLRELIO.Common.DiagnosticInfo();
            // One data-source read serves every requested bit. If it fails or gives a null value,
            // values stays empty and that read's status is returned.
            result = ((DataSource)this._HartDataSource).Read(context, new SOLRELIO.Data.Item( "KDVFailureStatus"), out valueResultKDV, out diagnosticInfo );
            if (SOLRELIO.Common.StatusCode.IsGood(result) && valueResultKDV.Value != null)
            {
                 // The status word must fit a signed 16-bit value; Convert.ToInt16 throws
                 // OverflowException above 32767 or below -32768.
                 Int16 KDVFailureValue =  Convert.ToInt16(valueResultKDV.Value);
                 foreach (SOLRELIO.Data.Item Item in itemsToRead)
                 {
                     // Each requested name must exist in the reply definition with a numeric
                     // Value; otherwise bitTag is null and the next lines throw.
                     HartParameterTag bitTag = _Tag.Reply.Find(Item.Name);
                     SOLRELIO.Data.ItemValueResult itemValueBit = new SOLRELIO.Data.ItemValueResult();
                     itemValueBit.Name = Item.Name;
                     itemValueBit.Value = GetBitValue(Convert.ToInt16(KDVFailureValue), Convert.ToInt16(bitTag.Value));
                     itemValueBit.StatusCode = valueResultKDV.StatusCode;
                     values.Add(itemValueBit);
                 }
           }
           return result;            
        }

        /// <summary>
        /// BitValue arrives as a bit position and is turned into a mask. For example, status 20
        /// (binary 10100) with bit 2 gives mask 4 and 20 &amp; 4 = 4, so true; bit 3 gives mask 8
        /// and 20 &amp; 8 = 0, so false.
        /// </summary>
        private bool GetBitValue(int DecimalValue, int BitValue)
        {
            BitValue = 1 << BitValue;
            return (DecimalValue & BitValue) == BitValue;
        }

        public override SOLRELIO.Common.StatusCode Write(
            SOLRELIO.Common.OperationContext context, 
            SOLRELIO.Data.ItemValueCollection itemsToWrite, 
            out SOLRELIO.Data.ItemResultCollection results, 
            out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotImplementedException();
        }

        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValue itemToWrite, out SOLRELIO.Data.ItemResult result, out SOLRELIO.Common.DiagnosticInfo diagnosticInfo)
        {
            throw new NotImplementedException();
        }
    }
}

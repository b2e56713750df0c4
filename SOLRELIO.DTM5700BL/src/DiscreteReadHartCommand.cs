using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL 
{
  /// <summary>
  /// Reads the discrete alarm entries for the alarm index currently selected in the data source;
  /// writing is not supported.
  /// </summary>
  public class DiscreteReadHartCommand : HartCommand
  {
    public DiscreteReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
      : base(dataSource, tag, config, channel, logger)
    {
      _Response.Parameters = GetReadParameterCollection();
    }

    public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
    {
      Guard.ArgumentNotNull(context, "context");
      Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

      //Add the parameters to be read to this request because is was reset at some other execution
      _Request.Parameters = new HartParameterCollection();
      // The alarm index goes out as a single byte request parameter.
      HartParameter alarmIndex = new HartParameter(_Request.Parameters.ToString(), 1, "Byte");
      // The index is taken from the data source on every read, so a changed selection applies to
      // the next request.
      alarmIndex.Value = _HartDataSource.AlarmIndexCode;
      _Request.Parameters.Add(alarmIndex);

      //Prepare the working envirronment for the response values.
      values = new ItemValueResultCollection();
      diagnosticInfo = null;
      // Response values are matched by name after the exchange, so the request parameters must be
      // complete before this call.
      StatusCode rv = ExecuteCommand(context);
      foreach (Item item in itemsToRead)
      {
        // Items with no matching response parameter are left out of the returned values rather
        // than reported as empty.
        HartParameter prm = _Response.Parameters.Find(item.Name); //Find the corresponding result for the item
        if (prm != null)
        {
          ItemValueResult read = new ItemValueResult();
          //Name of the returned object is the same as the item
          read.Name = prm.Name;
          //The vale is the same has the parameter
          read.Value = prm.Value;
          //Reiterate the instrument status code
          read.StatusCode = rv;
          //Add the processed parameter to the response values collection

          values.Add(read);
        }
      }
      return rv;
    }

    public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
    {
      throw new NotImplementedException();
    }

    public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
    {
      throw new NotImplementedException();
    }
  }
   
}

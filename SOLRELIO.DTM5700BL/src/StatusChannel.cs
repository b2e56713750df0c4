/*
 * Two read-only HART commands that turn a command response into values for the requested item
 * names. Read builds the request parameters from the tag definition, creates one result per
 * requested item and runs ExecuteCommand. It then fills each result from the response parameter of
 * the same name or, through the tag's ExtendedReply entries, from one bit of a grouped response
 * parameter. StatusHartCommand keeps the entry's DataType and sets each result's status, while
 * AlertConditionHartCommand always gives a Bool and sets no per-item status. Both Write overloads
 * throw NotSupportedException.
 */
#region

using System;
using SOLRELIO.Network;
using SOLRELIO.HART;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Data;

#endregion

namespace SOLRELIO.DTM5700BL
{
  /// <summary>
  /// Reads status items through one HART command. A value may be a whole response parameter or a
  /// single bit of a grouped one.
  /// </summary>
  public class StatusHartCommand : HartCommand
  {
    /// <summary>
    /// Built in the constructor with one parameter per ExtendedReply entry. Read works from
    /// _Tag.ExtendedReply directly.
    /// </summary>
    private HartParameterCollection _ExtendedReplyParameter = null;
    public StatusHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
        : base(dataSource, tag, config, channel, logger)
    {
      // The response parameter set is fixed here from the read parameter collection. After
      // ExecuteCommand, Read looks up the returned values in it by name.
      _Response.Parameters = base.GetReadParameterCollection();
      _ExtendedReplyParameter = new HartParameterCollection();
      foreach (HartParameterTag pTag in _Tag.ExtendedReply)
      {
        HartParameter p = new HartParameter(pTag.Name, pTag.Length, pTag.DataType);
        _ExtendedReplyParameter.Add(p);
      }
    }

    public override StatusCode Read(OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
    {
      Guard.ArgumentNotNull(context, "context");
      Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
      StatusCode status = StatusCode.Good;
      values = new ItemValueResultCollection();
      diagnosticInfo = null;
      // Request parameters are rebuilt on every Read. A tag with no value is sent as 0.
      _Request.Parameters = new HartParameterCollection();
      foreach (HartParameterTag pTag in _Tag.Request)
      {
        HartParameter p = new HartParameter(pTag.Name, pTag.Length, pTag.DataType);
        if (pTag.Value == null)
        {
          p.Value = 0;
        }
        else
        {
          p.Value = pTag.Value;
        }
        _Request.Parameters.Add(p);
      }

      //Convert itemToRead to the responses passed to Client

      foreach (SOLRELIO.Data.Item itemToRead in itemsToRead)
      {
        // Results are created in the order of itemsToRead and keyed by item name, before the
        // command runs.
        ItemValueResult value = new ItemValueResult(new ItemIdentifier(itemToRead.Name));
        values.Add(value);
      }
      //Execute the command
      status = base.ExecuteCommand(context);

      //Parse the response and set values
      foreach (var value in values)
      {
        // A response parameter with the item's name takes precedence over any ExtendedReply entry
        // of that name.
        HartParameter hartParameter = _Response.Parameters.Find(value.Name);
        if (hartParameter != null)
        {
          value.Value = hartParameter.Value;
        }
        else
        {
          // Items that are not in the response are taken as bits of a grouped parameter. The
          // group value is looked up among the response parameters.
          HartParameterTag extendedReply = _Tag.ExtendedReply.Find(value.Name);
          // An item found neither in the response nor in ExtendedReply, or whose group parameter
          // has no value, gets no value but still gets the command status.
          if (extendedReply != null)
          {
            hartParameter = _Response.Parameters.Find(extendedReply.Group);
            object parameterValue = null;

            if (hartParameter != null)
            {
              parameterValue = hartParameter.Value;
            }

            if (parameterValue != null)
            {
              // Example: group value 0x0104 with Index 2 gives mask 4, and 0x0104 & 4 = 4, so a
              // Bool item is true and any other item gets 4. Index 3 gives mask 8 and a result of
              // 0, so false or 0. Only the low 16 bits are kept, so an Index from 16 to 31 always
              // yields 0.
              int statusBits = Convert.ToInt32(parameterValue);
              statusBits = 0xFFFF & statusBits;
              int bitValue = 1 << extendedReply.Index;
              statusBits = statusBits & bitValue;
              // The result type follows DataType: only "Bool" gives a bool, and any other type
              // gets the masked value, not shifted down.
              if (extendedReply.DataType == "Bool")
              {
                value.Value = statusBits != 0 ? true : false;
              }
              else
              {
                value.Value = statusBits;
              }
            }
          }
        }
        // Every result, including those left without a value, carries the same status that
        // ExecuteCommand returned.
        value.StatusCode = status;
      }

      // The status is returned as ExecuteCommand gave it; items without a value do not change it.
      return status;
    }

    public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
    {
      // Writing is not supported on this command, and both overloads throw.
      throw new NotSupportedException();
    }

    public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Reads alert conditions through one HART command, using the same request and lookup steps as
  /// StatusHartCommand.
  /// </summary>
  public class AlertConditionHartCommand : HartCommand
  {
    private HartParameterCollection _extendedReplyParameter = null;
    public AlertConditionHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
        : base(dataSource, tag, config, channel, logger)
    {
      _Response.Parameters = base.GetReadParameterCollection();
      _extendedReplyParameter = new HartParameterCollection();
      foreach (HartParameterTag pTag in _Tag.ExtendedReply)
      {
        HartParameter p = new HartParameter(pTag.Name, pTag.Length, pTag.DataType);
        _extendedReplyParameter.Add(p);
      }
    }

    public override StatusCode Read(OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
    {
      Guard.ArgumentNotNull(context, "context");
      Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
      StatusCode status = StatusCode.Good;
      values = new ItemValueResultCollection();
      diagnosticInfo = null;
      _Request.Parameters = new HartParameterCollection();
      foreach (HartParameterTag pTag in _Tag.Request)
      {
        HartParameter p = new HartParameter(pTag.Name, pTag.Length, pTag.DataType);
        if (pTag.Value == null)
        {
          p.Value = 0;
        }
        else
        {
          p.Value = pTag.Value;
        }
        _Request.Parameters.Add(p);
      }

      //Convert itemToRead to the responses passed to Client

      foreach (SOLRELIO.Data.Item itemToRead in itemsToRead)
      {
        ItemValueResult value = new ItemValueResult(new ItemIdentifier(itemToRead.Name));
        values.Add(value);
      }
      //Execute the command
      status = base.ExecuteCommand(context);

      //Parse the response and set values
      foreach (var value in values)
      {
        HartParameter hartParameter = _Response.Parameters.Find(value.Name);
        if (hartParameter != null)
        {
          value.Value = hartParameter.Value;
        }
        else
        {
          // Items found neither in the response nor here get no value.
          HartParameterTag extendedReply = _Tag.ExtendedReply.Find(value.Name);
          if (extendedReply != null)
          {
            // As in StatusHartCommand, the group value is read from the response; unlike it, every
            // bit item becomes a Bool whatever its DataType, and no per-item status is set.
            hartParameter = _Response.Parameters.Find(extendedReply.Group);
            object parameterValue = null;

            if (hartParameter != null)
            {
              parameterValue = hartParameter.Value;
            }

            if (parameterValue != null)
            {
              int statusBits = Convert.ToInt32(parameterValue);
              statusBits = 0xFFFF & statusBits;
              int bitValue = 1 << extendedReply.Index;
              statusBits = statusBits & bitValue;
              // Example: group value 0x8000 with Index 15 gives mask 0x8000 and true; a clear bit
              // gives false, whatever the entry's DataType.
              value.Value = statusBits != 0 ? true : false;
            }
          }
        }
      }

      // The caller learns of a failed command only through this returned status.
      return status;
    }
    public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
    {
      throw new NotSupportedException();
    }

    public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
    {
      throw new NotSupportedException();
    }
  }
}

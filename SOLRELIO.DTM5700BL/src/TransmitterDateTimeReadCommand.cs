/*
 * Reads a transmitter's date and time through a HART command and turns the separate reply fields
 * into DateTime values. The constructor prepares the response parameter set. Read then runs the
 * command, collects the day, month, year and time fields, and fills each requested item named
 * current_date or current_time from them. Other reply parameters come back as their own results.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
  public class TransmitterDateTimeReadCommand : SimpleReadHartCommand
  {
    public TransmitterDateTimeReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
      : base(dataSource, tag, config, channel, logger)
    {
      _Response.Parameters = GetReadParameterCollection();
      _Log = logger;
    }

    public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
    {
      Guard.ArgumentNotNull(context, "context");
      Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
      StatusCode rv = StatusCode.Good;
      values = new ItemValueResultCollection();
      diagnosticInfo = null;

      // Every requested item gets a result up front, so a name not filled below still comes back,
      // without a value.
      foreach (Item item in itemsToRead)
        values.Add(new ItemValueResult(item.Name));

      rv = base.ExecuteCommand(context);
      
      int day = -1;
      int month = -1;
      int year = -1;
      double currentTime = -1;
      foreach (HartParameter prm in _Response.Parameters)
      {
        if (prm != null)
        {
          ItemValueResult iv = new ItemValueResult();
          iv.Name = prm.Name;
          if (prm.Name == "Day")
          {
            day = Convert.ToInt16(prm.Value);
          }
          else if (prm.Name == "Month")
          {
            month = Convert.ToInt16(prm.Value);
          }
          else if (prm.Name == "Year")
          {
            // The reply's year is an offset from 1900, e.g. 124 gives 2024.
            year = 1900 + Convert.ToInt16(prm.Value);
          }
          else if (prm.Name == "current_time")
          {
            currentTime = Convert.ToDouble(prm.Value);
          }
          else
          {
            // Parameters other than the date and time fields are added under their own names,
            // after the pre-seeded results.
            iv.Value = prm.Value;
            values.Add(iv);
          }
        }
      }

      foreach (var val in values)
      {
        try
        {
          DateTime date = new DateTime(year, month, day);
          if (val.Name == "current_date")
          {
            val.Value = date;
          }

          if (val.Name == "current_time")
          {
            // The raw count is divided by 32000 and added as seconds, e.g. 64000 puts the result 2
            // seconds after midnight of the date.
            currentTime = currentTime / 32000;
            val.Value = date.AddSeconds(currentTime);
          }
        }
        catch (Exception)
        {
          // A reply without a valid day, month or year (still -1, or a failed command's zeros)
          // builds no date, so the read is reported Bad.
          _Log.Error("Invalid Command Defination");
          rv = StatusCode.Bad;
        }
      }
      // The command's own status is returned unless building the date failed.
      return rv;
    }
  }
}

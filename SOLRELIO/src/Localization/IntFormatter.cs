/*
 * Formats a value as a 32-bit integer with the given .NET numeric format, or as plain text when no
 * format is given.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
   public class IntFormatter : FormatterBase, IValueFormatter
    {
       public IntFormatter(ILogger logger)
           : base(logger)
       {
           _Log = logger;

       }


       public string Format(object value, string formatString)
       {
           try
           {
               if (value != null && !String.IsNullOrEmpty(formatString))
               {
                   // Convert.ToInt32 rounds halves to even (2.5 gives 2); format 000 turns 7 into
                   // 007. Non-numeric or overflowing input is logged and its raw text returned.
                   string retString = String.Format("{0:" + formatString.ToString() + "}", Convert.ToInt32(value));
                   return retString;

               }
               else
               {
                   return string.Format("{0}", value);
               }
           }
           catch (Exception ex)
           {
               _Log.Exception("PrecisionFormatter :: Initialize: Exception Captured", ex);
           }
           if (value != null)
           {
               return value.ToString();
           }
           return null;
       }
    }
}

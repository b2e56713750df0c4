/*
 * Renders a value as 0x followed by its uppercase hexadecimal text; the content of the format
 * string is not used.
 */
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
   public class HexaFormatter : FormatterBase, IValueFormatter
    {
       public HexaFormatter(ILogger logger)
           : base(logger)
       {
           _Log = logger;
       }

       public string Format(object value, string formatString)
       {
           try
           {
               if (value != null || !String.IsNullOrEmpty(formatString))
               {
                   // Example: 255 gives 0xFF; a double makes the X specifier throw, so the value's
                   // plain text is returned after logging.
                   string retString = "0x" + string.Format("{0:X}", value);
                   return retString;

               }
           }
           catch (Exception ex)
           {
               _Log.Exception("HexaFormatter: Exception Captured", ex);
           }
           if (value != null)
           {
               return value.ToString();
           }
           return "";
       }
    }
}

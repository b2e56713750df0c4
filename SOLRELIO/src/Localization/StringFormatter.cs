/*
 * Formats any value as its own ToString text and ignores the format string; a null value gives an
 * empty string, and an exception thrown by ToString is logged and also gives an empty string.
 */
using SOLRELIO.Localization;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.Localization
{
   public class StringFormatter : FormatterBase, IValueFormatter
   {
       public StringFormatter(ILogger logger)
           : base(logger)
       {
           _Log = logger;
           
       }


       public string Format(object value, string formatString)
       {
           try
           {
               if (value != null)
               {
                   return value.ToString();
               }
               else
               {
                   return "";
               }
           }
           catch (Exception ex)
           {
               _Log.Exception(string.Format("PrecisionFormatter :: Initialize: Exception Captured"), ex);
           }
           return string.Empty;
       }
   }
}

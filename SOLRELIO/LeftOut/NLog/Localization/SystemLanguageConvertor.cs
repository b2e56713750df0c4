/*
 * Converts a raw value to the .NET type named by a data-type string and reports whether the
 * conversion succeeded. The name is matched case-insensitively. Depending on the type, the value
 * is parsed, converted through System.Convert or passed through unchanged. The VariableDefinition
 * overload forwards its DataType.
 */
using SOLRELIO.Common;
using System;

namespace SOLRELIO.Localization
{
    public static class SystemLanguageConvertor
    {
        /// <summary>
        ///   Gets the name of converted value with a <see cref="string" /> value.
        /// </summary>
        /// <param name="itemDefinition"></param>
        /// <param name="sourceData"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ConvertValueToNativeType(VariableDefinition itemDefinition, object sourceData, out object value)
        {
            // itemDefinition must not be null, because it is dereferenced before the other
            // overload's try block.
            return ConvertValueToNativeType(itemDefinition.DataType, sourceData, out value);
        }

        /// <summary>
        ///   Gets the name of converted value with a <see cref="string" /> value.
        /// </summary>
        /// <param name="dataType">Data Type of tag</param>
        /// <param name="sourceData"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ConvertValueToNativeType(string dataType, object sourceData, out object value)
        {
            bool isConverted = true;
            // value starts as the input, so unknown type names, pass-through types and any failure
            // that throws before an assignment leave the caller with the original object. Unknown
            // names also return true.
            value = sourceData;
            try
            {
                // A null dataType throws here inside the try and yields false.
                switch (dataType.ToLower())
                {
                    case "bool":

                        // Only the exact texts "1" and "0" are mapped directly. Anything else goes
                        // to Convert.ToBoolean, which accepts "True" or "false" and throws for
                        // text such as "yes", giving false. A null sourceData makes ToString
                        // throw, which also returns false.
                        if (sourceData.ToString() == "1")
                        {
                            value = true;
                            break;
                        }
                        else if (sourceData.ToString() == "0")
                        {
                            value = false;
                            break;
                        }
                        value = Convert.ToBoolean(sourceData);
                        break;

                    case "float":
                        var newValue = 0.0f;
                        // On failure the out value keeps the original input; for example, "abc"
                        // returns false with value still "abc".
                        isConverted = float.TryParse(sourceData.ToString(), out newValue);
                        if (!isConverted) break;
                        value = newValue;
                        break;
                    case "byte":
                        // An out-of-range value such as 300 for byte throws OverflowException. The
                        // exception is caught and the method returns false with value unchanged.
                        value = Convert.ToByte(sourceData);
                        break;

                    case "int32":
                    case "int":
                        var intVal = 0;
                        // A failed parse returns false, with int.MaxValue as the value.
                        var conversion = int.TryParse(sourceData.ToString(), out intVal);
                        value = intVal;
                        if (conversion) break;
                        value = int.MaxValue;
                        isConverted = false;
                        break;

                    case "uint32":
                        value = Convert.ToUInt32(sourceData);
                        break;

                    case "int16":
                        value = Convert.ToInt16(sourceData);
                        break;

                    case "uint16":
                        value = Convert.ToUInt16(sourceData);
                        break;

                    case "string":
                        value = Convert.ToString(sourceData);
                        break;

                    case "double":
                        // double, datetime, date and packed values are returned unchanged with
                        // true, whatever their actual runtime type.
                        value = sourceData;
                        break;

                    case "int64":
                        value = Convert.ToInt64(sourceData);
                        break;

                    case "uint64":
                        value = Convert.ToUInt64(sourceData);
                        break;

                    case "datetime":
                    case "date":
                        value = sourceData;
                        break;

                    case "int8":
                        // int8 is converted with Convert.ToInt32, so the result is an int.
                        value = Convert.ToInt32(sourceData);
                        break;

                    case "packed": //Packed data type used to store packed HEX strings .
                        value = sourceData;
                        break;
                }
            }
            catch (Exception)
            {
                isConverted = false;
            }

            return isConverted;
        }
    }
}

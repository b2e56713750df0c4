/*
 * Converts raw values into the .NET type selected by a data type name, reporting success through
 * the return value. The name is lowercased and matched; value starts as sourceData, so an unknown
 * name leaves it unchanged and returns true. Some cases convert, some only validate and keep the
 * source object, and any conversion exception turns the result false.
 */
using System;
using SOLRELIO.Common;

namespace SOLRELIO.Localization
{
    public static class SystemLanguageConvertor
    {
        /// <summary>
        /// The definition is read before the inner try, so a null definition throws to the caller.
        /// </summary>
        public static bool ConvertValueToNativeType(VariableDefinition itemDefinition,
            object sourceData, out object value)
        {
            return ConvertValueToNativeType(itemDefinition.DataType, sourceData, out value);
        }

        public static bool ConvertValueToNativeType(string dataType,
            object sourceData, out object value)
        {
            bool succeeded = true;

            value = sourceData;

            try
            {
                // A null dataType throws here and yields false with value still sourceData.
                string strDataType = dataType.ToLower();

                switch (strDataType)
                {
                    case "bool":
                        // Text 1 and 0 map directly; anything else goes to Convert.ToBoolean,
                        // which throws on strings other than true or false in any letter case.
                        if (sourceData.ToString() == "1")
                        {
                            value =true;
                        }
                        else if (sourceData.ToString() == "0")
                        {
                            value =false;
                        }
                        else
                        {
                            value =Convert.ToBoolean(sourceData);
                        }
                        break;
                    case "float":
                        
                        float outputvalue;
                        // Only validates: on success value stays the original object, not a float;
                        // on failure the result is false.
                        succeeded = float.TryParse(sourceData.ToString(), out outputvalue);
                        if (succeeded)
                        {
                            value =sourceData; 
                        }
                        break;
                    case "byte":
                        // Values outside 0 to 255 throw OverflowException, giving false.
                        value = Convert.ToByte(sourceData);
                        break;
                    case "int32":
                    case "int":
                        int intValue = 0;

                        // Unlike float, a failed parse keeps succeeded true and restores
                        // sourceData, so 12.5 stays unchanged and true is returned.
                        bool isInt = Int32.TryParse(sourceData.ToString(), out intValue);
                       
                        value=intValue;

                        if (!isInt)
                        {  
                            value =sourceData;
                        }
                        break;
                    case "uint32":
                        value = Convert.ToUInt32(sourceData);
                        break;
                    case "int16":

                        short shortValue = 0;

                        // Same pattern as int: out-of-range text such as 40000 keeps sourceData
                        // and still returns true.
                        bool isShort = Int16.TryParse(sourceData.ToString(), out shortValue);

                        value = shortValue;

                        if (!isShort)
                        {                          
                            value = sourceData;
                        }
                        break;
                    case "uint16":

                        ushort ushortValue = 0;

                        bool isUShort = UInt16.TryParse(sourceData.ToString(), out ushortValue);

                        value=ushortValue;

                        if (!isUShort)
                        {                           
                           value =sourceData;
                        }  
                        break;
                    case "string":
                        value = Convert.ToString(sourceData);
                        break;
                    case "double":
                        double doubleVal;
                        succeeded = double.TryParse(sourceData.ToString(), out doubleVal); 
                        // On failure value becomes 0 and false is returned; on success the
                        // original object is kept.
                        value = doubleVal;
                        if (succeeded)
                        {
                            value =sourceData;
                        }
                        break;
                    case "int64":
                        value = Convert.ToInt64(sourceData);
                        break;
                    case "uint64":
                        value = Convert.ToUInt64(sourceData);
                        break;
                    case "datetime":
                    case "date":
                        value=sourceData;
                        break;
                    case "int8":
                        // Widened to Int32 without narrowing, so 200 stays 200.
                        value = Convert.ToInt32(sourceData);
                        break;
                    case "uint24":
                        uint unsignedValue = Convert.ToUInt32(sourceData);
                        // Keeps the low 24 bits: 0x1234567 becomes 0x234567; negative input throws
                        // and gives false.
                        value =Convert.ToUInt32 (unsignedValue & 0xFFFFFF);
                        break;
                    case "int24":
                        // Example: 16777215 (0xFFFFFF) becomes -1 and 8388608 becomes -8388608,
                        // since bit 23 is copied into the high byte.
                        int signedValue = Convert.ToInt32(sourceData);
                        // Keeps the low 24 bits and sign-extends them, so -1 stays -1.
                        value = Convert.ToInt32((signedValue << 8) >> 8);
                        break;
                }
            }
            catch (Exception)
            {
                // Reached on any conversion exception; value holds whatever was assigned before
                // the throw, usually sourceData.
                succeeded = false;
            }
            return succeeded;
        }
    }
}

/*
 * Returns the text of an enum member's Description attribute, or the member's name when it has
 * none.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace SOLRELIO.Util
{
    public class EnumUtility
    {
        public static string GetEnumDescription(Enum value)
        {
            // For a value matching no single member, such as a combined flags value, GetField
            // finds no field and the next line throws NullReferenceException.
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            string result;
            if (attributes != null && attributes.Length != 0)
            {
                result = attributes[0].Description;
            }
            else
            {
                result = value.ToString();
            }
            return result;
        }
    }
}

/*
 * Returns an enum value's DescriptionAttribute text, found by reflection on the field named by the
 * value, or the value's name when that field carries no such attribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace SOLRELIO.Util
{
    public class EnumUtility
    {
        #region Specific methods
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            return value.ToString();
        }
        #endregion
    }
}

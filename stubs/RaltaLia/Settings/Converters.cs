// Stand-in for the maker's settings framework library (RaltaLia.Settings), written from its callers:
// the type converters named in the settings' TypeConverter attributes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace RaltaLia.Settings
{
    /// <summary>
    /// Enum converter whose standard values list each value once, even when the enum has aliases.
    /// </summary>
    public class EnumerationConverter : EnumConverter
    {
        public EnumerationConverter(Type type)
            : base(type)
        {
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<object> values = new List<object>();
            foreach (object value in Enum.GetValues(this.EnumType))
            {
                if (!values.Contains(value))
                {
                    values.Add(value);
                }
            }
            return new StandardValuesCollection(values);
        }

        /// <summary>An aliased value reads as its first declared name.</summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType() == this.EnumType)
            {
                foreach (FieldInfo field in this.EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetValue(null).Equals(value))
                    {
                        return field.Name;
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Converter for float settings.
    /// </summary>
    public class FloatTypeConverter : SingleConverter
    {
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldevel.Utils.ExtendedProperty
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] (its name when it has none) and reads either back.
    /// </summary>
    public class EnumExtendedPropertyWithDescription : EnumConverter
    {
        public EnumExtendedPropertyWithDescription(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
            {
                var field = EnumType.GetField(Enum.GetName(EnumType, value) ?? string.Empty);
                if (field != null && Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute description)
                    return description.Description;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (var field in EnumType.GetFields())
                {
                    if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute description && description.Description == text)
                        return field.GetValue(null);
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}

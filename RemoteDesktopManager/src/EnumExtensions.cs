using System;
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's text as the localization service shows it.
        /// </summary>
        public static string GetEnumText(this Enum value)
        {
            return Kernel.LocalizationService.GetEnumText(value);
        }

        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}

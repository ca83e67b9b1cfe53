using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads and writes public properties by name, following dotted paths ("Putty.LoginName").
    /// </summary>
    public static class ReflectionUtils
    {
        /// <summary>
        /// The value at the path; with <paramref name="defaultValue"/> the value of the last property's
        /// [DefaultValue] instead. Throws when a property of the path doesn't exist.
        /// </summary>
        public static object GetPropertyValue(object obj, string path, bool defaultValue = false, bool ignoreCase = false)
        {
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                var property = GetProperty(obj, parts[i], ignoreCase);
                if (defaultValue && i == parts.Length - 1)
                    return property.GetCustomAttribute<DefaultValueAttribute>()?.Value;
                obj = property.GetValue(obj);
                if (obj == null)
                    return null;
            }
            return obj;
        }

        /// <summary>Sets the value at the path, converting it to the property's type when it differs.</summary>
        public static void SetPropertyValue(object obj, string path, object value)
        {
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
                obj = GetProperty(obj, parts[i], false).GetValue(obj) ?? throw new NullReferenceException($"{parts[i]} is null");
            var property = GetProperty(obj, parts[^1], false);
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
                value = type.IsEnum ? Enum.Parse(type, value.ToString(), true) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            property.SetValue(obj, value);
        }

        /// <summary>The names of the type's public instance properties.</summary>
        public static string[] GetProperties<T>() => typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => p.Name).ToArray();

        /// <summary>The name of the method a delegate calls; for a lambda, the method it was written in.</summary>
        public static string ExtractDelegateMethodName(this Delegate action)
        {
            var name = action?.Method.Name ?? string.Empty;
            int start = name.IndexOf('<'), end = name.IndexOf('>');
            return start == 0 && end > 1 ? name.Substring(1, end - 1) : name;
        }

        private static PropertyInfo GetProperty(object obj, string name, bool ignoreCase)
        {
            var flags = BindingFlags.Public | BindingFlags.Instance | (ignoreCase ? BindingFlags.IgnoreCase : 0);
            return obj.GetType().GetProperty(name, flags) ?? throw new MissingMemberException(obj.GetType().Name, name);
        }
    }
}

using System;
using System.Reflection;

namespace Daldevel.Utils
{
    /// <summary>
    /// ReflectionUtils' property access by name as extension calls. With allowNull, a path that doesn't
    /// resolve (a missing property, or a null on the way) reads as null and is not written, instead of throwing.
    /// </summary>
    public static class ReflectionExtensions
    {
        public static object GetPropertyValue(this object obj, string path, bool allowNull = false, bool ignoreCase = false)
        {
            try
            {
                return ReflectionUtils.GetPropertyValue(obj, path, false, ignoreCase);
            }
            catch (MissingMemberException) when (allowNull)
            {
                return null;
            }
        }

        public static void SetPropertyValue(this object obj, string path, object value, bool allowNull = false)
        {
            try
            {
                ReflectionUtils.SetPropertyValue(obj, path, value);
            }
            catch (Exception exception) when (allowNull && exception is MissingMemberException or NullReferenceException)
            {
            }
        }

        /// <summary>The public instance property of that name; throws when there is none.</summary>
        public static PropertyInfo GetPropertyPropertyInfo(this object obj, string name)
        {
            return obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance) ?? throw new MissingMemberException(obj.GetType().Name, name);
        }
    }
}

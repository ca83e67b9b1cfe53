using System;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Reads access request rows (AccessRequest, RepositoryAccessRequest tables) into their entities: each
    /// column fills the property of the same name; DBNull leaves the property unset.
    /// </summary>
    public static class AccessRequestConverter
    {
        public static AccessRequestEntity[] ToAccessRequestEntities(this DataTable dataTable) => ToEntities<AccessRequestEntity>(dataTable);

        public static RepositoryAccessRequestEntity[] ToVaultAccessRequestEntities(this DataTable dataTable) => ToEntities<RepositoryAccessRequestEntity>(dataTable);

        private static T[] ToEntities<T>(DataTable dataTable) where T : new()
        {
            if (dataTable == null)
                return Array.Empty<T>();

            var properties = typeof(T).GetProperties().Where(p => p.CanWrite && dataTable.Columns.Contains(p.Name)).ToArray();
            return dataTable.Rows.Cast<DataRow>().Select(row =>
            {
                var entity = new T();
                foreach (var property in properties)
                {
                    var value = row[property.Name];
                    if (value != DBNull.Value)
                        property.SetValue(entity, ConvertValue(value, property.PropertyType));
                }
                return entity;
            }).ToArray();
        }

        private static object ConvertValue(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
            if (type == typeof(Guid))
                return Guid.Parse(Convert.ToString(value));
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

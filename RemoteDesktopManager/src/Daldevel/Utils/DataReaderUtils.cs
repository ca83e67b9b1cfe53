using System;
using System.Data;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads typed values from a data reader's columns; a DBNull value gives the type's default.
    /// </summary>
    public static class DataReaderUtils
    {
        public static string ReadString(IDataReader reader, int index) => reader.IsDBNull(index) ? null : Convert.ToString(reader.GetValue(index));

        public static bool ReadBoolean(IDataReader reader, int index) => !reader.IsDBNull(index) && Convert.ToBoolean(reader.GetValue(index));

        public static int ReadInt(IDataReader reader, int index) => reader.IsDBNull(index) ? 0 : Convert.ToInt32(reader.GetValue(index));

        public static byte[] ReadBytes(IDataReader reader, int index) => reader.IsDBNull(index) ? null : (byte[])reader.GetValue(index);

        public static DateTime ReadDateTime(IDataReader reader, int index) => reader.IsDBNull(index) ? DateTime.MinValue : Convert.ToDateTime(reader.GetValue(index));

        public static DateTime? ReadNullableDateTime(IDataReader reader, int index) => reader.IsDBNull(index) ? null : Convert.ToDateTime(reader.GetValue(index));

        /// <summary>The column's GUID, stored as a GUID or as its text.</summary>
        public static Guid ReadGuid(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return Guid.Empty;
            var value = reader.GetValue(index);
            return value is Guid guid ? guid : Guid.Parse(Convert.ToString(value));
        }

        /// <summary>The enum value a numeric (or named) column holds.</summary>
        public static T ReadEnum<T>(IDataReader reader, int index) where T : struct, Enum
        {
            if (reader.IsDBNull(index))
                return default;
            var value = reader.GetValue(index);
            return value is string text ? Enum.Parse<T>(text, true) : (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
        }

        /// <summary>The index of the named column, or -1 when the reader has none of that name.</summary>
        public static int TryGetOrdinal(IDataReader reader, string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }
    }
}

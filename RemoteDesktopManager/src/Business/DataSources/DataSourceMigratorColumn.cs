/*
 * Describes one column to copy during a data source migration by its name, source type and
 * destination SQL type text. The derived properties turn the destination text into a DbType, a
 * size and a parameter name, and match the type pair against the known type equivalents.
 */
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class DataSourceMigratorColumn
{
    #region Properties

    /// <summary>
    /// A column is usable only when its source and destination pair is listed as an equivalent and
    /// the destination is not timestamp.
    /// </summary>
    public bool AllGood => TypeEquivalent != null && TypeDestination != "timestamp";

    public DbType DbType
    {
        get
        {
            // The text must match exactly, so "varbinary(max)" or any unlisted type falls through
            // to String.
            return TypeDestination switch
            {
                "bigint" => DbType.Int64,
                "binary" => DbType.Binary,
                "bit" => DbType.Boolean,
                "datetime" => DbType.DateTime,
                "datetime2" => DbType.DateTime2,
                "int" => DbType.Int32,
                "money" => DbType.Currency,
                "timestamp" => DbType.Binary,
                "uniqueidentifier" => DbType.Guid,
                "varbinary(64)" => DbType.Binary,
                "varbinary(MAX)" => DbType.Binary,
                _ => DbType.String,
            };
        }
    }

    public string Name { get; set; }
    public bool Nullable { get; set; }
    public bool NullableDestination { get; set; }
    public string ParameterName => "@" + Name;

    public int Size
    {
        get
        {
            // Reads the text between the parentheses: "varbinary(64)" gives 64, "varbinary(MAX)"
            // gives -1, and a type with no "(" such as "int" gives 0.
            var index = TypeDestination.IndexOf('(');
            if (index < 0)
                return 0;

            var index2 = TypeDestination.IndexOf(')');
            var value = TypeDestination.Substring(index + 1, index2 - index - 1);

            if (value == "MAX")
                return -1;

            return Convert.ToInt32(value);
        }
    }

    public string Type { get; set; }
    public string TypeDestination { get; set; }

    public DataSourceMigratorTypeEquivalent TypeEquivalent
    {
        get
        {
            return DataSourceMigratorTypeEquivalent.TypeEquivalents.FirstOrDefault(t => t.Type == Type && t.TypeSQL == TypeDestination);
        }
    }

    #endregion
}

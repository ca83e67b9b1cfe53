/*
 * Holds a fixed table that pairs a column type string (Type) with an SQL type string (TypeSQL).
 * Each pair can also carry a factory for a default value and a Sanitize hook for values moved
 * between the two types. Init fills the shared static list once, and TypeEquivalents exposes that
 * same list, so it is empty until Init has run. The nested DateTime variant clamps values into the
 * SqlDateTime range; the base class passes values through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DataSourceMigratorTypeEquivalent
    {
        /// <summary>
        /// defaultFunc may be omitted, which leaves Default null, so callers must check it before
        /// invoking it.
        /// </summary>
        public DataSourceMigratorTypeEquivalent(string type, string typeSQL, Func<object> defaultFunc = null)
        {
            this.Type = type;
            this.TypeSQL = typeSQL;
            this.Default = defaultFunc;
        }

        /// <summary>
        /// A factory rather than a stored value: each call produces a fresh result, such as a new
        /// Guid or the current UtcNow.
        /// </summary>
        public Func<object> Default { get; set; }

        public string Type { get; set; }

        public string TypeSQL { get; set; }

        /// <summary>
        /// Shared by every caller through TypeEquivalents; entries keep their insertion order.
        /// </summary>
        private static readonly List<DataSourceMigratorTypeEquivalent> _typeEquivalents = new List<DataSourceMigratorTypeEquivalent>();

        /// <summary>
        /// The Count check makes repeated calls no-ops, so entries are never added twice. One Type
        /// may map to several TypeSQL strings and the reverse: varchar(36) pairs with
        /// nvarchar(100), varchar(36) and uniqueidentifier, while int pairs with int unsigned, int
        /// and int(11). Any code that takes the first matching pair therefore depends on this
        /// order.
        /// </summary>
        public static void Init()
        {
            if (_typeEquivalents.Count > 0)
            {
                return;
            }

            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("bigint unsigned", "binary"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("bigint unsigned", "timestamp"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("bigint", "bigint"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("bit(1)", "bit"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("char(1)", "char"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("char(1)", "nchar"));
            // Only these two datetime pairs use the DateTime subclass, so only they clamp values.
            // Both default to the current UTC time.
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalentDateTime("datetime", "datetime", () => DateTime.UtcNow));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalentDateTime("datetime", "datetime2", () => DateTime.UtcNow));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("decimal(10,2)", "money"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("int unsigned", "int"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("int", "int"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("int(11)", "int"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("longblob", "varbinary(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("longtext", "nvarchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("longtext", "varchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("text", "nvarchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("tinyint(1)", "bit"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varbinary(64)", "varbinary(64)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(100)", "nvarchar(100)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(100)", "varchar(100)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(1000)", "varchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(1024)", "varchar(1024)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(128)", "nvarchar(128)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(15)", "varchar(15)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(200)", "nvarchar(200)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(200)", "varchar(200)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(2000)", "varchar(2000)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(250)", "nvarchar(250)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(256)", "nvarchar(256)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(256)", "varchar(256)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(36)", "nvarchar(100)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(36)", "varchar(36)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(400)", "nvarchar(400)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(400)", "nvarchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(5)", "nvarchar(5)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(50)", "nvarchar(50)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(50)", "varchar(50)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(500)", "nvarchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(512)", "nvarchar(512)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(64)", "varchar(64)"));
            // The uniqueidentifier targets for varchar(36) and varchar(64) produce a new Guid on
            // every call.
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(36)", "uniqueidentifier", () => Guid.NewGuid()));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(64)", "uniqueidentifier", () => Guid.NewGuid()));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("binary", "binary"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("bit", "bit"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("char", "char"));
            // The datetime2 pair uses the base class: it defaults to UtcNow, but its values are
            // passed through without clamping.
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("datetime2", "datetime2", () => DateTime.UtcNow));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("money", "money"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nchar", "nchar"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(4)", "nvarchar(4)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(5)", "nvarchar(5)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(50)", "nvarchar(50)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(64)", "nvarchar(64)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(100)", "nvarchar(100)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(128)", "nvarchar(128)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(200)", "nvarchar(200)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(250)", "nvarchar(250)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(256)", "nvarchar(256)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(400)", "nvarchar(400)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(512)", "nvarchar(512)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(2048)", "nvarchar(2048)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("nvarchar(MAX)", "nvarchar(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("timestamp", "timestamp"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("uniqueidentifier", "uniqueidentifier"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varbinary(MAX)", "varbinary(MAX)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(2)", "varchar(2)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(10)", "varchar(10)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(400)", "varchar(400)"));
            _typeEquivalents.Add(new DataSourceMigratorTypeEquivalent("varchar(MAX)", "varchar(MAX)"));
        }

        /// <summary>
        /// The base behaviour returns the value unchanged, null included; subclasses override it to
        /// fit values to the target type.
        /// </summary>
        public virtual object Sanitize(object value)
        {
            return value;
        }

        /// <summary>
        /// Returns the static list itself, not a copy, so any change a caller makes is seen by
        /// every later reader.
        /// </summary>
        public static List<DataSourceMigratorTypeEquivalent> TypeEquivalents => _typeEquivalents;

        /// <summary>
        /// Nested subclass for datetime pairs whose values must fit within SqlDateTime.
        /// </summary>
        public class DataSourceMigratorTypeEquivalentDateTime : DataSourceMigratorTypeEquivalent
        {
            public DataSourceMigratorTypeEquivalentDateTime(string type, string typeSQL, Func<object> defaultFunc = null) : base(type, typeSQL, defaultFunc)
            {

            }

            /// <summary>
            /// Clamps a DateTime outside the SqlDateTime range to the nearest bound. The
            /// comparisons are strict, so the bounds themselves pass unchanged. Example:
            /// DateTime.MinValue is earlier than SqlDateTime.MinValue, so
            /// SqlDateTime.MinValue.Value is returned; DateTime.MaxValue likewise becomes
            /// SqlDateTime.MaxValue.Value. Values that are not DateTime, including null and
            /// strings, are returned as given.
            /// </summary>
            public override object Sanitize(object value)
            {
                if (value is DateTime dt)
                {
                    if (dt < SqlDateTime.MinValue.Value)
                    {
                        return SqlDateTime.MinValue.Value;
                    }
                    else if (dt > SqlDateTime.MaxValue.Value)
                    {
                        return SqlDateTime.MaxValue.Value;
                    }
                }

                return value;
            }
        }
    }
}

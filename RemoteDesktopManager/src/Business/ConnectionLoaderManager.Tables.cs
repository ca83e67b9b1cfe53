using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The setting names single entries, groups and the secondary settings accept, with the kind each is read as;
        // RegisterLoaderProperties, RegisterGroupLoaderProperties and AddLoaderPropertyTypes fill them once, below.
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c48ec6787cd9b781a266aa751d0c2ae72 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cfac4e036b5600a0bdb4ad4eb613e4d92 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cf950d8e53aa69c7a3c762baaadffc996 = new Dictionary<string, ConnectionLoaderPropertyType>();

        // The tables of the other element kinds, filled by the Initialize... and Add...PropertyTypes parts of the loader.
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c26e40d48a43df534d85c6f217d15c841 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c2f971fa1d6e9f25d65f4ce7c16de6cbb = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c337dd8b34f71b4880f7f608699bc7ba7 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c416981d6135ac873dce9a136308602b0 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c4bd7f3e118f857cc9f7050048d5cc379 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c4fe04990a4976059ae625e6dbd8527c6 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c65ab2362c1b184cb33800e993b12d035 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c778af3ac600000201fc6155815faa468 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c7ab80a1099707ec4e8aa9ca07ef657a0 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c9f67dad9ec476bb30e59f78ffb795882 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c968c5fa306a2119b764e476c28642d10 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> caf35a38f958b2300e49a098e7e2ea80b = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cb2e6dd7c1afbd3c9de85480315b637b3 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cc919de1eb42a537f029bed1195747282 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cd413ece672b3fc2a7feb22e62fb5f9e5 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> ce4216068f744d125a5abd2c2a1e5b953 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cf8f7be4b21d6cfcae116afdd513487a3 = new Dictionary<string, ConnectionLoaderPropertyType>();

        // Declared after the tables, so it runs once they exist (field initializers of a file run in order).
        private static readonly bool loaderTablesFilled = FillLoaderTables();

        private static bool FillLoaderTables()
        {
            RegisterLoaderProperties();
            RegisterGroupLoaderProperties();
            AddLoaderPropertyTypes();
            return true;
        }

        // The loader parts read values under these names; each is the reader of the same kind above.
        private static T GetEnumFromValue<T>(string value) where T : struct, Enum => ToEnum<T>(value);

        private static bool CBool(string value) => ToBool(value);

        private static bool ParseBool(string value) => ToBool(value);

        private static int ParseInt(string value) => ToInt(value);

        private static int ParseInteger(string value) => ToInt(value);

        private static int ToInt32(string value) => ToInt(value);

        private static ConnectionLoaderPropertyType GetElementType(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);

        private static ConnectionLoaderPropertyType GetValue(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);

        private static ConnectionLoaderPropertyType GetValueOrDefault(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);

        private static int CInt(string value) => ToInt(value);

        /// <summary>The identifier; Guid.Empty when the text is not one.</summary>
        private static Guid ToGuid(string value) => Guid.TryParse(value, out var id) ? id : Guid.Empty;

        /// <summary>The identifiers of a list element; items that are not one are dropped.</summary>
        private static Guid[] ToGuidArray(XmlReader reader) => ReadMultivaluedString(reader).Select(v => Guid.TryParse(v, out var id) ? id : Guid.Empty).Where(id => id != Guid.Empty).ToArray();

        // What the loader parts log about an element they skip: its name and why.
        private static void LogSkippedElement(string reason, string name) => LogManager.LogDebug(reason + " " + name, DebugLevel.LoadConnectionsDetailed);

        private static void LogMissingTag(string name) => LogSkippedElement("Missing tag", name);

        private static void UnknowElement(string name) => LogSkippedElement("Unknown element", name);

        private static void PropertyNotLoaded(string name) => LogSkippedElement("Property not loaded", name);

        private static void LogUnknownParamter(string name) => LogSkippedElement("Unknown parameter", name);

        private static void LogPropertyNotManaged(string name) => LogSkippedElement("Property not managed", name);

        private static void LogInvalidOrPartialPasswowrd(string name) => LogSkippedElement("Invalid or partial password", name);

        private static void diagnostics(string name) => LogSkippedElement("Unknown property", name);

        /// <summary>An account number; -1 (none) when the text is not one.</summary>
        private static long ParseAccountId(string value) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : -1;

        /// <summary>The identifier in its standard form; empty when the text is not one.</summary>
        private static string ParseGuid(string value) => Guid.TryParse(value, out var id) ? id.ToString() : string.Empty;

        /// <summary>The conversions and the debug log some loader parts reach as Common.</summary>
        private static class Common
        {
            public static T StringToEnum<T>(string value) where T : struct, Enum => ToEnum<T>(value);

            public static class Diagnostic
            {
                public static void Debug(string text) => LogManager.LogDebug(text);
            }
        }
    }
}

using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The pieces read values, look names up and log skipped names under these names; each is the loader's reader of the
        // same kind (ToBool, ToInt, ToEnum, ToByteArray, ToGuid, ParseDateTime, GetPropertyType, LogSkippedElement).
        private static bool ParseBoolean(string value) => ToBool(value);
        private static bool ConvertToBool(string value) => ToBool(value);
        private static bool ParseBoolValue(string value) => ToBool(value);
        private static bool BoolParse(string value) => ToBool(value);
        private static bool ToBoolean(string value) => ToBool(value);
        private static bool ConvertStringToBool(string value) => ToBool(value);
        private static bool parseBool(string value) => ToBool(value);
        private static bool LoadBoolValue(string value) => ToBool(value);
        private static bool StringToBool(string value) => ToBool(value);
        private static bool ParseXmlBool(string value) => ToBool(value);
        private static bool ConvertBool(string value) => ToBool(value);
        private static bool _ro(string value) => ToBool(value);

        private static int ParseInt32(string value) => ToInt(value);
        private static int ConvertToInt(string value) => ToInt(value);
        private static int ParseIntValue(string value) => ToInt(value);
        private static int IntParse(string value) => ToInt(value);
        private static int ConvertStringToInt(string value) => ToInt(value);
        private static int parseInt(string value) => ToInt(value);
        private static int StringToInt(string value) => ToInt(value);
        private static int ParseXmlInt(string value) => ToInt(value);
        private static int ConvertInt(string value) => ToInt(value);
        private static int _ri(string value) => ToInt(value);

        private static T ConvertToEnum<T>(string value) where T : struct, Enum => ToEnum<T>(value);
        private static T ParseEnumValue<T>(string value) where T : struct, Enum => ToEnum<T>(value);
        private static T EnumParse<T>(string value) where T : struct, Enum => ToEnum<T>(value);
        private static T parseEnum<T>(string value) where T : struct, Enum => ToEnum<T>(value);
        private static T StringToEnum<T>(string value) where T : struct, Enum => ToEnum<T>(value);
        private static T _ParseEnum<T>(string value) where T : struct, Enum => ToEnum<T>(value);

        private static byte[] FromBase64(string value) => ToByteArray(value);
        private static byte[] ToBytes(string value) => ToByteArray(value);
        private static byte[] ConvertBase64ToBinary(string value) => ToByteArray(value);
        private static byte[] ParseByteArray(string value) => ToByteArray(value);
        private static byte[] LoadByteArrayValue(string value) => ToByteArray(value);

        private static Guid StringToGuid(string value) => ToGuid(value);
        private static Guid _roguid(string value) => ToGuid(value);

        private static DateTime _rodate(string value) => ParseDateTime(value);

        private static ConnectionLoaderPropertyType GetLoaderPropertyType(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);
        private static ConnectionLoaderPropertyType GetDataType(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);
        private static ConnectionLoaderPropertyType GetProperty(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);
        private static ConnectionLoaderPropertyType SafeGet(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);
        private static ConnectionLoaderPropertyType ReadNodeType(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);

        private static void LogUnknownElement(string name) => LogSkippedElement("Unknown element", name);
        private static void LogUnknownProperty(string name) => LogSkippedElement("Unknown property", name);
        private static void LogLoaderUnknownProperty(string name) => LogSkippedElement("Unknown property", name);
        private static void LogUnsupportedTag(string name) => LogSkippedElement("Unsupported tag", name);
        private static void LogProperty(string name) => LogSkippedElement("Property not loaded", name);
        private static void LoadWarning(string name) => LogSkippedElement("Property not loaded", name);
        private static void LogImportPropertyWarning(string name) => LogSkippedElement("Property not loaded", name);
        private static void UnknownTagProperty(string name) => LogSkippedElement("Unknown tag", name);
        private static void ManageMissingLoaderProperty(string name) => LogSkippedElement("Missing property", name);
        private static void WarningMessageOldFormat(string name) => LogSkippedElement("Old format", name);
        private static void UpdateMissingPath(string name) => LogSkippedElement("Missing property", name);
        private static void DefaultLogOnUnRecognizedConnectionValue(string name) => LogSkippedElement("Unrecognized value", name);
    }
}

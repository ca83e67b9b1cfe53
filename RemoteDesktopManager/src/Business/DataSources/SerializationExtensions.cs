using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The extension form of SerializationManager's XML string methods, as the data sources call them.
    /// </summary>
    public static class SerializationExtensions
    {
        public static string SaveObjectToString(this object value) => SerializationManager.SaveObjectToString(value);

        public static T LoadObjectFromString<T>(this string str, bool createAnInstanceIfNotExists = false) where T : new()
            => SerializationManager.LoadObjectFromString<T>(str, createAnInstanceIfNotExists);
    }
}

using System;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps the main window's layout objects between runs, one file per layout type in the
    /// application directory. A layout never saved loads as null.
    /// </summary>
    public static class LayoutManager
    {
        public static T LoadLayout<T>() where T : class
        {
            return SerializationManager.LoadObjectFromFile(GetFileName(typeof(T)), typeof(T)) as T;
        }

        public static void SaveLayout<T>(T layout) where T : class
        {
            SerializationManager.SaveObjectToFile(GetFileName(typeof(T)), layout);
        }

        private static string GetFileName(Type type)
        {
            return Path.Combine(FileManager.ApplicationDirectory, type.Name + ".layout");
        }
    }
}

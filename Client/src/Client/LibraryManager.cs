using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Client
{
    /// <summary>
    /// Native libraries of the Linux front end: those shipped beside the application are loaded from its folder
    /// before their first P/Invoke; a system library is looked up by its name.
    /// </summary>
    public static class LibraryManager
    {
        public static void Load(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, fileName);
            NativeLibrary.TryLoad(File.Exists(path) ? path : fileName, out _);
        }

        /// <summary>
        /// Whether the system holds the library (e.g. "libwebkit2gtk-4.1": libwebkit2gtk-4.1.so.0). A library found
        /// stays loaded: WebKitGTK starts threads as it loads, which would crash once their code is unloaded.
        /// </summary>
        public static bool CheckInstalled(string libraryName)
        {
            foreach (var name in new[] { libraryName + ".so.0", libraryName + ".so" })
            {
                if (NativeLibrary.TryLoad(name, out _))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

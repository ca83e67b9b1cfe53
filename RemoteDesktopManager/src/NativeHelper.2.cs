/*
 * Finds the folder holding native libraries for the running process. It uses the
 * runtimes/linux-<architecture>/native subfolder beside the entry assembly if that folder exists,
 * and otherwise falls back to FileManager's application directory.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
    public class NativeHelper
    {
    
        public static string GetRuntimesDirectory() 
        {
            // Lowercases the Architecture enum name, so an X64 process gives "linux-x64" and an
            // Arm64 process gives "linux-arm64"; the prefix is linux whatever the operating
            // system.
            string native_library_dir = "linux-" + RuntimeInformation.ProcessArchitecture.ToString().ToLower();
            // With no entry assembly, the null location gives a null directory, which becomes an
            // empty string, so the path is then relative to the current directory.
            string nativeDir = Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? string.Empty, "runtimes", native_library_dir, "native");

            if (Directory.Exists(nativeDir))
                return nativeDir;

            return FileManager.ApplicationDirectory;
        }
    }
}

/*
 * Locates the native-library folder for the running process architecture under the entry
 * assembly's directory. It builds a path such as runtimes/linux-x64/native, since Architecture.X64
 * lowercases to x64, and falls back to FileManager.ApplicationDirectory when that folder does not
 * exist.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
    public class NativeHelper
    {
        public static string GetRuntimesDirectory()
        {
            var runtimeIdentifier = $"linux-{RuntimeInformation.ProcessArchitecture.ToString().ToLower()}";

            // If there is no entry assembly, the empty-string fallback makes the combined path
            // relative to the current working directory.
            var runtimesDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? String.Empty, "runtimes", runtimeIdentifier, "native");
            if (Directory.Exists(runtimesDirectory))
            {
                return runtimesDirectory;
            }

            return FileManager.ApplicationDirectory;
        }
    }
}

/*
 * Static wrappers for native install, local-package install and uninstall. Each converts its
 * strings to native UTF-8 only for the call and treats a native result of exactly 1 as success.
 * Any other value gives false.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk nowupdate.h
    /// </summary>
    public class NowUpdate
    {
        public static bool Install(string workingDirectory, bool quietInstall, string installerArgs)
        {
            using (NativeUtf8String workingDir = workingDirectory)
            using (NativeUtf8String installArgs = installerArgs)
            {
                // A literal 0 is passed as the first native argument.
                return NativeNow.NowUpdate_Install(0, workingDir, quietInstall, installArgs) == 1;
            }
        }
            
        public static bool InstallLocalPackage(string packageFile, bool quietInstall, string installerArgs)
        {
            using (NativeUtf8String pkgFile = packageFile)
            using (NativeUtf8String installArgs = installerArgs)
            {
                return NativeNow.NowUpdate_InstallLocalPackage(pkgFile, quietInstall, installArgs) == 1;
            }
        }

        public static bool Uninstall(string displayName)
        {
            using (NativeUtf8String name = displayName)
            {
                return NativeNow.NowUpdate_Uninstall(name) == 1;
            }
        }
    }
}

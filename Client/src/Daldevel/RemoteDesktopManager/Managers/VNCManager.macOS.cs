/*
 * Maps a VNC type to a viewer executable path. Only SYSTEM yields a path, found through
 * NSWorkspace and then resolved into the app bundle.
 */
using System;
using System.IO;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class VNCManager
    {
        public static string GetVNCExecutable(VNCType vncType)
        {
            if (vncType == VNCType.INTERNAL)
            {
                return string.Empty;
            }
            if (vncType == VNCType.SYSTEM)
            {
                string exe = NSWorkspace.SharedWorkspace.FullPathForApplication($"Screen{Char.ToUpper('S')}haring.app");
                // If the app is not found, the null or empty result is returned unchanged instead
                // of being joined.
                if (string.IsNullOrEmpty(exe)) return exe;
                // For example, "/Apps/X.app" becomes "/Apps/X.app/Contents/MacOS/Screen Sharing".
                return Path.Join(exe, "Contents/MacOS/Screen Sharing");
            }

            return string.Empty;
        }
    }
}

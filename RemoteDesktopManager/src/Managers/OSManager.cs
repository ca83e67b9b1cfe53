/*
 * Classifies a connection's operating system into an OSType, using its connection type and the
 * free-text OS in its meta information. It also holds a fixed list of OS names, which is exposed
 * as an array. GetOSType tries the Windows, Mac, Linux and Unix tests in that order and returns
 * the first match, so an earlier test wins when several substrings fit. The overloads taking
 * getDefaultOS first run connection.GetDefaultOS and then delegate to the one-argument forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OSManager
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. OSList keeps the entries
        /// in their insertion order.
        /// </summary>
        private static readonly List<string> m_OSList;
        static OSManager()
        {
            m_OSList = new List<string>();
            m_OSList.AddRange(new string[]
            {
                "Windows",
                "Linux",
                "FreeBSD",
                "Red_Hat_Linux",
                "CentOS",
                "Debian",
                "Gentoo",
                "Ubuntu",
                "Mandrake_Linux",
                "Mandriva_Linux",
                "Arch_Linux",
                "Slackware",
                "Slackware_Linux",
                "SUSE_Linux",
                "Novell_Linux_EDesktop_Linux_Enterprise_Desktop",
                "Novell_Linux_Desktop",
                "Novell_Linux_Enterprise_Server",
                "Fedora_Core",
                "Open_Find_Open_Find_Desktop",
                "Oracle_Linux",
                "OpenBSD",
                "NetBSD",
                "SunOS",
                "macOS",
                "Mac_OS_X",
                "Mac_OS_X_Lion",
                "Mac_OS_X_Mountain_Lion",
                "Mac_OS_X_Mavericks",
                "Mac_OS_X_Yosemite",
                "Mac_OS_X_El_Capitan",
                "Mac_OS_X_Sierra",
                "Mac_OS_X_High_Sierra",
                "Mac_OS_X_Fredmont",
                "macOS_Fredmont",
                "macOS_BigSur",
                "macOS_Monterey",
                "macOS_Ventura",
                "macOS_Sonoma",
                "macOS_Sequoia"
        });
        }

        /// <summary>
        /// ToArray builds a new array on each get, so callers can change the result without
        /// touching m_OSList.
        /// </summary>
        public static string[] OSList => m_OSList.ToArray();

        public static OSType GetOSType(Connection connection)
        {
            if (connection == null)
                return OSType.Unknown;

            // The order of these checks matters. An AppleRemoteDesktop connection whose OS text
            // contains "windows" is reported as Windows, because IsWindows is asked before IsMac.
            // Likewise, OS text containing both "mac" and "linux" yields Mac rather than Linux.
            if (IsWindows(connection))
                return OSType.Windows;

            if (IsMac(connection))
                return OSType.Mac;

            if (IsLinux(connection))
                return OSType.Linux;

            if (IsUnix(connection))
                return OSType.Unix;

            return OSType.Unknown;
        }

        public static bool IsLinux(Connection connection)
        {
            if (connection == null)
                return false;

            if (String.IsNullOrEmpty(connection.MetaInformation.OS))
                return false;

            // Upper-casing makes the match case-insensitive, so OS text "ubuntu linux" counts as
            // Linux.
            return connection.MetaInformation.OS.ToUpper().Contains("LINUX");
        }

        public static bool IsMac(Connection connection)
        {
            if (connection == null)
                return false;

            // The connection type alone decides here, even when no OS text is recorded.
            if (connection.ConnectionType == ConnectionType.AppleRemoteDesktop)
                return true;

            if (String.IsNullOrEmpty(connection.MetaInformation.OS))
                return false;

            string upper = connection.MetaInformation.OS.ToUpper();

            // Any substring match counts. For example, OS "Darwin 23" becomes "DARWIN 23" and
            // returns true.
            return (upper.Contains("MAC") || upper.Contains("MACOS") || upper.Contains("DARWIN"));
        }

        public static bool IsUnix(Connection connection)
        {
            if (connection == null)
                return false;

            if (String.IsNullOrEmpty(connection.MetaInformation.OS))
                return false;

            return connection.MetaInformation.OS.ToUpper().Contains("UNIX");
        }

        /// <summary>As IsWindows and GetOSType, with the entry's default OS (the fallback when no OS is recorded) taken from getDefaultOS.</summary>
        public static bool IsWindows(Connection connection, Func<Connection, string> getDefaultOS)
        {
            connection?.GetDefaultOS(getDefaultOS);
            return IsWindows(connection);
        }

        public static OSType GetOSType(Connection connection, Func<Connection, string> getDefaultOS)
        {
            // For a null connection the call is skipped, and the delegated overload returns
            // Unknown.
            connection?.GetDefaultOS(getDefaultOS);
            return GetOSType(connection);
        }

        public static bool IsWindows(Connection connection)
        {
            if (connection == null)
                return false;

            // These connection types count as Windows whatever the OS text says.
            if (connection.ConnectionType == ConnectionType.RDPConfigured || connection.ConnectionType == ConnectionType.RDPFilename || connection.ConnectionType == ConnectionType.HyperV)
                return true;

            if (String.IsNullOrEmpty(connection.MetaInformation.OS))
            {
                // DefaultOS decides only when no OS text is recorded. For example, an empty OS
                // with DefaultOS "Windows" returns true, while OS text "Linux" returns false here
                // regardless of DefaultOS.
                if (connection.DefaultOS.ToUpper().Contains("WINDOWS"))
                    return true;
                
                return false;
            }
            return connection.MetaInformation.OS.ToUpper().Contains("WINDOWS");
        }

        
    }
}

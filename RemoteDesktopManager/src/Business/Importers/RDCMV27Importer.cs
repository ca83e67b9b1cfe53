/*
 * Turns one server entry and the chain of its ancestor objects (RDCManFile and group) into a
 * Connection, which is appended to a list the caller supplies. CreateConnection copies the
 * server's own name, display name and comment, and builds a group path from the ancestors' names.
 * It then asks one Get…Settings method per section for the settings that apply, and maps their
 * string values to Connection enums and flags through small converters. Each getter keeps the
 * server's own block when its inherit value is "none". Otherwise GetProperties walks the parent
 * list from its last entry towards its first, and IsInherited decides where that walk stops, so
 * the last entry acts as the nearest ancestor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Stateless: every method works only on its arguments, so the getters can be called in any
    /// order and for any number of servers.
    /// </summary>
    public static class RDCMV27Importer
    {
        #region CryptProtectDataStruct

        /// <summary>
        /// Mirrors the Win32 CRYPTPROTECT_PROMPTSTRUCT used with the Data Protection API. C# lays
        /// struct fields out sequentially by default, so the field order must not change.
        /// </summary>
        public struct CryptProtectPromptStruct
        {
            /// <summary>
            /// Size in bytes of this struct as marshaled, which the native layout expects in its
            /// first field.
            /// </summary>
            public int Size;
            public int Flags;
            public IntPtr Window;

            /// <summary>
            /// Marshaled as a pointer to a null-terminated UTF-16 string, matching the native
            /// wide-character field.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Message;
        }

        /// <summary>
        /// Mirrors the Win32 DATA_BLOB: a byte count plus a pointer to unmanaged memory holding
        /// those bytes.
        /// </summary>
        public struct DataBlob
        {
            /// <summary>
            /// Number of bytes at Data; it has to agree with the buffer Data points to whenever the
            /// struct is passed to native code.
            /// </summary>
            public int Size;
            public IntPtr Data;

        }

        #endregion

        /// <summary>
        /// Builds one Connection for groupServer and appends it to result. parentList holds the
        /// ancestors whose settings the server may inherit and whose names form the group path. A
        /// null server leaves result unchanged.
        /// </summary>
        public static void CreateConnection(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parentList, List<Connection> result)
        {
            if (groupServer == null)
            {
                return;
            }

            // Starts from an RDPConfigured instance made by ConnectionManager. Only the fields set
            // below come from the imported data; the rest keep whatever the factory sets.
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true, true, null);

            // The server's name doubles as the host. Name prefers the display name but falls back
            // to the host name when it is absent, and a missing comment becomes an empty
            // description.
            connection.HostWithPort = groupServer.groupServerProperties.name;
            connection.Name = groupServer.groupServerProperties.displayName ?? groupServer.groupServerProperties.name;
            connection.Description = groupServer.groupServerProperties.comment ?? string.Empty;
            connection.OpenEmbedded = true;

            // Group
            connection.Group = GetProperties(parentList);

            // Connection Settings
            RemoteDesktopConnectionManager.connectionSettings connectionSettings = GetConnectionSettings(groupServer, parentList);
            // Console comes from the resolved connection settings, which may be the server's own
            // block or an ancestor's.
            connection.Console = IsTrue(connectionSettings.connectToConsole);

            // Port 3389 is left off and any other port is appended once. Example: a Url of "web01"
            // with port "3390" becomes "web01:3390", while a Url already ending in ":3390" is left
            // as is, so the suffix is not doubled.
            if (connectionSettings.port != "3389" && !connection.Url.EndsWith(":" + connectionSettings.port, StringComparison.Ordinal))
            {
                connection.Url += ":" + connectionSettings.port;
            }

            connection.AlternateShell = StringUtils.NullToEmpty(connectionSettings.startProgram);
            connection.ShellWorkingDirectory = StringUtils.NullToEmpty(connectionSettings.workingDir);

            // Local Resources
            RemoteDesktopConnectionManager.localResources localResources = GetLocalResources(groupServer, parentList);

            // All local-resource values come from one resolved block. A server therefore takes
            // either its own localResources block or an ancestor's as a whole, and fields are
            // never mixed across levels.
            connection.RDP.AudioCaptureRedirectionMode = ToAudioCaptureRedirection(localResources.audioCaptureRedirection);
            connection.UsesClipboard = IsTrue(localResources.redirectClipboard);
            connection.KeyboardHook = ToKeyboardHook(localResources.keyboardHook);
            connection.UsesSerialPorts = IsTrue(localResources.redirectPorts);
            connection.UsesSmartDevices = IsTrue(localResources.redirectSmartCards);
            connection.UsesPrinters = IsTrue(localResources.redirectPrinters);
            connection.UsesHardDrives = IsTrue(localResources.redirectDrives);
            connection.RDP.AudioQualityMode = ToAudioQualityMode(localResources.audioRedirectionQuality);
            connection.SoundHook = ToSoundHook(localResources.audioRedirection);

            // Log On Credentials
            RemoteDesktopConnectionManager.logonCredentials logonCredentials = GetLogonCredentials(groupServer, parentList);

            // User name and domain are copied unchanged from the same resolved block, so an
            // inherited block supplies both together.
            connection.HostUserName = logonCredentials.userName;
            connection.HostDomain = logonCredentials.domain;

            // Remote Desktop
            RemoteDesktopConnectionManager.remoteDesktop remoteDesktop = GetRemoteDesktop(groupServer, parentList);

            // Unknown or missing colour depths map to 24 bits through ToScreenColor.
            connection.ScreenColor = ToScreenColor(remoteDesktop.colorDepth);

            // Full screen wins over fitting the client area, which in turn wins over an explicit
            // size; only the first flag that is true applies.
            if (IsTrue(remoteDesktop.fullScreen))
            {
                connection.ScreenSize = ScreenSize.FullScreen;
            }
            else if (IsTrue(remoteDesktop.sameSizeAsClientArea))
            {
                // Fitting the client area uses dynamic sizing with no fixed size, so ScreenSize
                // stays Default.
                connection.RDP.ScreenSizingMode = RDPScreenSizingMode.Server;
                connection.ScreenSize = ScreenSize.Default;
            }
            else
            {
                // Reached only when neither flag is true, so a size stored alongside fullScreen or
                // sameSizeAsClientArea is ignored.
                connection.ScreenSize = ToScreenSize(remoteDesktop.size);
            }

            // Security Settings
            RemoteDesktopConnectionManager.securitySettings securitySettings = GetSecuritySettings(groupServer, parentList);
            // Security settings resolve through the same inheritance walk, and only the
            // authentication value is used.
            connection.AuthentificationLevel = ToAuthentificationLevel(securitySettings.authentication);

            // The connection is added only after every section has been resolved and converted, so
            // an exception in any getter or converter leaves result without a partial entry.
            result.Add(connection);
        }

        /// <summary>
        /// Returns the connection settings that apply to groupServer. A server block whose inherit
        /// is "none" wins outright. Otherwise the nearest ancestor that does not inherit supplies
        /// its block, and with no such ancestor the server's own first block or a new default
        /// instance is used. Example: parents [file, groupA, groupB], where groupB inherits and
        /// groupA's inherit is "none", yields groupA's block.
        /// </summary>
        public static RemoteDesktopConnectionManager.connectionSettings GetConnectionSettings(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.connectionSettings) && IsNone(groupServer.connectionSettings[0].inherit))
            {
                return groupServer.connectionSettings[0];
            }

            // GetProperties returns the ancestor object itself (RDCManFile or group), not the
            // section, so the section array is read from it below.
            object parent = GetProperties(parents, PropertiesSection.ConnectionSettings);

            if (parent == null)
            {
                // No ancestor qualified, which includes a walk that stopped at an entry without
                // properties. The server's own block is used here even when its inherit value asks
                // for inheritance.
                return GetFirstElementOrCreate(groupServer.connectionSettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                // A file chosen because its connectionSettings array is empty also lands here, and
                // it yields a new default instance.
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).connectionSettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                // A group chosen because its connectionSettings array is empty yields a new
                // default instance here, rather than the walk continuing to a higher ancestor.
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).connectionSettings);
            }

            return null;
        }

        /// <summary>
        /// Same resolution as GetConnectionSettings, applied to the displaySettings arrays.
        /// </summary>
        public static RemoteDesktopConnectionManager.displaySettings GetDisplaySettings(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.displaySettings) && IsNone(groupServer.displaySettings[0].inherit))
            {
                return groupServer.displaySettings[0];
            }

            object parent = GetProperties(parents, PropertiesSection.DisplaySettings);

            if (parent == null)
            {
                return GetFirstElementOrCreate(groupServer.displaySettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).displaySettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).displaySettings);
            }

            return null;
        }

        /// <summary>
        /// Same resolution as GetConnectionSettings, applied to the gatewaySettings arrays.
        /// </summary>
        public static RemoteDesktopConnectionManager.gatewaySettings GetGatewaySettings(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.gatewaySettings) && IsNone(groupServer.gatewaySettings[0].inherit))
            {
                return groupServer.gatewaySettings[0];
            }

            object parent = GetProperties(parents, PropertiesSection.GatewaySettings);

            if (parent == null)
            {
                return GetFirstElementOrCreate(groupServer.gatewaySettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).gatewaySettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).gatewaySettings);
            }

            return null;
        }

        /// <summary>
        /// Same resolution as GetConnectionSettings, applied to the localResources arrays.
        /// </summary>
        public static RemoteDesktopConnectionManager.localResources GetLocalResources(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.localResources) && IsNone(groupServer.localResources[0].inherit))
            {
                return groupServer.localResources[0];
            }

            object parent = GetProperties(parents, PropertiesSection.LocalResources);

            if (parent == null)
            {
                return GetFirstElementOrCreate(groupServer.localResources);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).localResources);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).localResources);
            }

            return null;
        }

        /// <summary>
        /// Same resolution as GetConnectionSettings for logonCredentials, except that IsInherited
        /// lets the walk pass a group with no credentials block instead of stopping there.
        /// </summary>
        public static RemoteDesktopConnectionManager.logonCredentials GetLogonCredentials(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.logonCredentials) && IsNone(groupServer.logonCredentials[0].inherit))
            {
                return groupServer.logonCredentials[0];
            }

            object parent = GetProperties(parents, PropertiesSection.LogonCredentials);

            if (parent == null)
            {
                return GetFirstElementOrCreate(groupServer.logonCredentials);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).logonCredentials);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).logonCredentials);
            }

            return null;
        }

        /// <summary>
        /// Same resolution as GetConnectionSettings, applied to the remoteDesktop arrays that drive
        /// colour depth and screen size.
        /// </summary>
        public static RemoteDesktopConnectionManager.remoteDesktop GetRemoteDesktop(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.remoteDesktop) && IsNone(groupServer.remoteDesktop[0].inherit))
            {
                return groupServer.remoteDesktop[0];
            }

            object parent = GetProperties(parents, PropertiesSection.RemoteDesktop);

            if (parent == null)
            {
                return GetFirstElementOrCreate(groupServer.remoteDesktop);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).remoteDesktop);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).remoteDesktop);
            }

            return null;
        }

        /// <summary>
        /// Same resolution as GetConnectionSettings, applied to the securitySettings arrays.
        /// </summary>
        public static RemoteDesktopConnectionManager.securitySettings GetSecuritySettings(RemoteDesktopConnectionManager.groupServer groupServer, List<object> parents)
        {
            if (!ArrayUtils.IsNullOrEmpty(groupServer.securitySettings) && IsNone(groupServer.securitySettings[0].inherit))
            {
                return groupServer.securitySettings[0];
            }

            object parent = GetProperties(parents, PropertiesSection.SecuritySettings);

            if (parent == null)
            {
                return GetFirstElementOrCreate(groupServer.securitySettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.RDCManFile)parent).securitySettings);
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group)
            {
                return GetFirstElementOrCreate(((RemoteDesktopConnectionManager.group)parent).securitySettings);
            }

            return null;
        }

        #region Properties

        /// <summary>
        /// Names the settings section that IsInherited inspects. Each value matches one of the
        /// section arrays carried by RDCManFile, group and groupServer.
        /// </summary>
        public enum PropertiesSection
        {
            LogonCredentials,
            ConnectionSettings,
            GatewaySettings,
            RemoteDesktop,
            LocalResources,
            SecuritySettings,
            DisplaySettings
        }

        /// <summary>
        /// Returns the first element, or a new instance for a null or empty array, so the getters
        /// hand back a usable object in those cases. Elements after the first are ignored.
        /// </summary>
        private static T GetFirstElementOrCreate<T>(T[] array) where T : new()
        {
            if (ArrayUtils.IsNullOrEmpty(array))
            {
                return new T();
            }

            return array[0];

        }

        /// <summary>
        /// Builds the group path by joining ancestor names with backslashes in list order, skipping
        /// ancestors without properties or with an empty name. Example: names "Lab", "" and "Web"
        /// give "Lab\Web". Returns null for a null or empty list, and an empty string when no
        /// ancestor contributes a name.
        /// </summary>
        private static string GetProperties(List<object> parents)
        {
            if (parents == null || parents.Count == 0)
            {
                return null;
            }

            string result = String.Empty;
            foreach (object parent in parents)
            {
                var name = ToName(parent);

                if (!String.IsNullOrEmpty(name))
                {
                    result += name + "\\";
                }
            }

            // TrimEnd removes the separator left after the last name; it also strips any trailing
            // backslashes that were part of that name.
            return result.TrimEnd('\\');
        }

        /// <summary>
        /// Finds the ancestor that supplies a section. It walks from the last entry of parents back
        /// to the first and returns the first entry for which IsInherited is false. It returns null
        /// when the list is null or empty, or when every ancestor inherits.
        /// </summary>
        private static object GetProperties(List<object> parents, PropertiesSection section)
        {
            if (parents == null || parents.Count == 0)
            {
                return null;
            }

            for (int i = parents.Count - 1; i > -1; i--)
            {
                var parent = parents[i];

                // An entry that is neither an RDCManFile nor a group with properties also counts
                // as not inherited. The walk stops there and ToProperties returns null, which the
                // getters treat as no ancestor found.
                if (!IsInherited(parent, section))
                {
                    return ToProperties(parent);
                }
            }

            return null;
        }

        /// <summary>
        /// True when the ancestor has the section and its first block's inherit value is anything
        /// other than "none", meaning the walk should keep climbing. An ancestor without
        /// properties, and in most cases an ancestor without that section, counts as not inherited
        /// and ends the walk.
        /// </summary>
        private static bool IsInherited(object parent, PropertiesSection section)
        {
            object tmp = ToProperties(parent);
            if (tmp == null)
            {
                return false;
            }

            // For the file object an empty section array stops the walk, so the caller ends up
            // with a default block for that section.
            if (tmp is RemoteDesktopConnectionManager.RDCManFile)
            {
                switch (section)
                {
                    case PropertiesSection.LogonCredentials:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).logonCredentials))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).logonCredentials[0].inherit);
                    case PropertiesSection.ConnectionSettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).connectionSettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).connectionSettings[0].inherit);
                    case PropertiesSection.GatewaySettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).gatewaySettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).gatewaySettings[0].inherit);
                    case PropertiesSection.RemoteDesktop:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).remoteDesktop))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).remoteDesktop[0].inherit);
                    case PropertiesSection.LocalResources:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).localResources))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).localResources[0].inherit);
                    case PropertiesSection.SecuritySettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).securitySettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).securitySettings[0].inherit);
                    case PropertiesSection.DisplaySettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)tmp).displaySettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.RDCManFile)tmp).displaySettings[0].inherit);
                }
            }

            if (tmp is RemoteDesktopConnectionManager.group)
            {
                switch (section)
                {
                    case PropertiesSection.LogonCredentials:
                        // Unlike every other case, a group with no logon credentials block counts
                        // as inherited. The walk passes over it to outer ancestors instead of
                        // stopping with an empty default block.
                        return ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).logonCredentials) || !IsNone(((RemoteDesktopConnectionManager.group)tmp).logonCredentials[0].inherit);
                    case PropertiesSection.ConnectionSettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).connectionSettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.group)tmp).connectionSettings[0].inherit);
                    case PropertiesSection.GatewaySettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).gatewaySettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.group)tmp).gatewaySettings[0].inherit);
                    case PropertiesSection.RemoteDesktop:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).remoteDesktop))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.group)tmp).remoteDesktop[0].inherit);
                    case PropertiesSection.LocalResources:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).localResources))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.group)tmp).localResources[0].inherit);
                    case PropertiesSection.SecuritySettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).securitySettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.group)tmp).securitySettings[0].inherit);
                    case PropertiesSection.DisplaySettings:
                        if (ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)tmp).displaySettings))
                        {
                            return false;
                        }

                        return !IsNone(((RemoteDesktopConnectionManager.group)tmp).displaySettings[0].inherit);
                }
            }

            // Reached only for a section value outside the enum, which is treated as not
            // inherited.
            return false;
        }

        #endregion

        #region Converters

        /// <summary>
        /// An inherit value of "none", in any letter case, marks a block as defined locally rather
        /// than taken from an ancestor.
        /// </summary>
        private static bool IsNone(string value)
        {
            return StringUtils.AreCaseInsensitiveEquals(value, "none");
        }

        /// <summary>
        /// Flags in the imported data are strings, and only the text "true" in any letter case
        /// counts as set.
        /// </summary>
        private static bool IsTrue(string value)
        {
            return StringUtils.AreCaseInsensitiveEquals(value, "true");
        }

        /// <summary>
        /// Only "0" turns audio capture off; any other value, including a missing one, turns it on.
        /// </summary>
        private static bool ToAudioCaptureRedirection(string audioCaptureRedirection)
        {
            switch (audioCaptureRedirection)
            {
                case "0":
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Both "1" and "2" map to Medium, so those two imported qualities cannot be told apart
        /// afterwards. "0" and anything unrecognised give Dynamic.
        /// </summary>
        private static RDPAudioQualityMode ToAudioQualityMode(string audioRedirectionQuality)
        {
            switch (audioRedirectionQuality)
            {
                case "0":
                    return RDPAudioQualityMode.Dynamic;
                case "1":
                    return RDPAudioQualityMode.Medium;
                case "2":
                    return RDPAudioQualityMode.Medium;
                default:
                    return RDPAudioQualityMode.Dynamic;
            }
        }

        /// <summary>
        /// Maps the numeric authentication setting. Values other than "1" and "2", including
        /// missing ones, fall back to connecting without a warning.
        /// </summary>
        private static AuthentificationLevel ToAuthentificationLevel(string level)
        {
            switch (level)
            {
                case "0":
                    return AuthentificationLevel.ConnectDontWarnMe;
                case "1":
                    return AuthentificationLevel.WarnMe;
                case "2":
                    return AuthentificationLevel.DontConnect;
                default:
                    return AuthentificationLevel.ConnectDontWarnMe;
            }
        }

        /// <summary>
        /// Unrecognised or missing values keep the keyboard hook on the local computer, the same
        /// result as "0".
        /// </summary>
        private static KeyboardHook ToKeyboardHook(string hook)
        {
            switch (hook)
            {
                case "0":
                    return KeyboardHook.OnTheLocalComputer;
                case "1":
                    return KeyboardHook.OnTheRemoteComputer;
                case "2":
                    return KeyboardHook.InFullScreenMode;
                default:
                    return KeyboardHook.OnTheLocalComputer;
            }
        }

        /// <summary>
        /// Returns the name from the first properties entry. ToProperties has already checked that
        /// this array is non-empty, so indexing [0] stays in range. Other objects yield null and
        /// are skipped by the path builder.
        /// </summary>
        private static string ToName(object parent)
        {
            object tmp = ToProperties(parent);
            // ReSharper disable once MergeCastWithTypeCheck
            if (tmp is RemoteDesktopConnectionManager.RDCManFile)
            {
                return ((RemoteDesktopConnectionManager.RDCManFile)tmp).properties[0].name;
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (tmp is RemoteDesktopConnectionManager.group)
            {
                return ((RemoteDesktopConnectionManager.group)tmp).properties[0].name;
            }

            return null;
        }

        /// <summary>
        /// Returns the parent itself, not its properties, when it is an RDCManFile or group with a
        /// non-empty properties array. Anything else, including null, gives null, which callers
        /// read as a parent carrying no usable data.
        /// </summary>
        private static object ToProperties(object parent)
        {
            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.RDCManFile && ((RemoteDesktopConnectionManager.RDCManFile)parent).properties != null
                && !ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.RDCManFile)parent).properties))
            {
                return (RemoteDesktopConnectionManager.RDCManFile)parent;
            }

            // ReSharper disable once MergeCastWithTypeCheck
            if (parent is RemoteDesktopConnectionManager.group && ((RemoteDesktopConnectionManager.group)parent).properties != null
                && !ArrayUtils.IsNullOrEmpty(((RemoteDesktopConnectionManager.group)parent).properties))
            {
                return (RemoteDesktopConnectionManager.group)parent;
            }

            return null;
        }

        /// <summary>
        /// Colour depth arrives as a bit count in text: "8" means 256 colours, and anything
        /// unrecognised, including a missing value, becomes 24 bits.
        /// </summary>
        private static ScreenColor ToScreenColor(string colors)
        {
            switch (colors)
            {
                case "16":
                    return ScreenColor.C16Bits;
                case "15":
                    return ScreenColor.C15Bits;
                case "8":
                    return ScreenColor.C256;
                case "24":
                    return ScreenColor.C24Bits;
                case "32":
                    return ScreenColor.C32Bits;
                default:
                    return ScreenColor.C24Bits;
            }
        }

        /// <summary>
        /// Matches the exact text with spaces around the x. "1024x768" is therefore not recognised
        /// and, like any unknown size, leaves ScreenSize Default.
        /// </summary>
        private static ScreenSize ToScreenSize(string size)
        {
            // A null size, as in a newly created default remoteDesktop block, matches no case and
            // also yields Default.
            switch (size)
            {
                case "640 x 480":
                    return ScreenSize.R640x480;
                case "800 x 600":
                    return ScreenSize.R800x600;
                case "1024 x 768":
                    return ScreenSize.R1024x768;
                case "1280 x 800":
                    return ScreenSize.R1280x800;
                case "1280 x 1024":
                    return ScreenSize.R1280x1024;
                case "1400 x 1050":
                    return ScreenSize.R1400x1050;
                case "1440 x 900":
                    return ScreenSize.R1440x900;
                case "1600 x 1024":
                    return ScreenSize.R1600x1024;
                case "1600 x 1200":
                    return ScreenSize.R1600x1200;
                case "1600 x 1280":
                    return ScreenSize.R1600x1280;
                case "1680 x 1050":
                    return ScreenSize.R1680x1050;
                case "1900 x 1200":
                    return ScreenSize.R1900x1200;
                case "1920 x 1200":
                    return ScreenSize.R1920x1200;
                case "2048 x 1536":
                    return ScreenSize.R2048x1536;
                case "2560 x 2048":
                    return ScreenSize.R2560x2048;
                case "3200 x 2400":
                    return ScreenSize.R3200x2400;
                case "3840 x 2400":
                    return ScreenSize.R3840x2400;
                default:
                    return ScreenSize.Default;
            }
        }

        /// <summary>
        /// Missing or unknown values fall back to BringToThisComputer.
        /// </summary>
        private static SoundHook ToSoundHook(string sound)
        {
            switch (sound)
            {
                case "0":
                    return SoundHook.BringToThisComputer;
                case "1":
                    return SoundHook.LeaveAtRemoteComputer;
                case "2":
                    return SoundHook.DoNotPlay;
                default:
                    return SoundHook.BringToThisComputer;
            }
        }

        #endregion

    }
}

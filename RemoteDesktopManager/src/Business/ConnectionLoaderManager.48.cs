/*
 * Fills four name-to-type tables, one per initializer, pairing each connection property name with
 * the ConnectionLoaderPropertyType it is registered under. Each method only calls Add on its own
 * static collection and reads no input, so the tables' contents are fixed by the code here. The
 * four methods write to four different collections, so the order in which they run does not change
 * what any table holds. ManageCredentials (String) and RefreshThumbnailFrequency (Int) appear in
 * all four tables with the same type each time, and Layout appears as String in three of them.
 */
using System;
using System.Xml.Schema;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Adds 33 entries to cbcc58e4075781b681913cafad2a621f2 in source order. It does not clear
        /// the collection first, so a second call adds every name again, and the result then
        /// depends on how that collection treats repeated names.
        /// </summary>
        private static void InitializeGeneralPropertySetup()
        {
            cbcc58e4075781b681913cafad2a621f2.Add("HostName", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("URL", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("LogonUrl", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("ShowPassword", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("FavoriteImage", ConnectionLoaderPropertyType.String);
            // FavoriteIcon is the only ByteArray entry in any of the four tables. Every other
            // entry is String, Bool, Enum or Int.
            cbcc58e4075781b681913cafad2a621f2.Add("FavoriteIcon", ConnectionLoaderPropertyType.ByteArray);
            cbcc58e4075781b681913cafad2a621f2.Add("FavoriteIconMode", ConnectionLoaderPropertyType.Enum);
            cbcc58e4075781b681913cafad2a621f2.Add("Tags", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("Keywords", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("ManageCredentials", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("AutomaticResize", ConnectionLoaderPropertyType.Enum);
            cbcc58e4075781b681913cafad2a621f2.Add("AllowResize", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("AllowMove", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("AllowMinimize", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("AllowMaximize", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("AllowClose", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("AllowRename", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("OwnerName", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("ScreenshotType", ConnectionLoaderPropertyType.Enum);
            cbcc58e4075781b681913cafad2a621f2.Add("RefreshThumbnailFrequency", ConnectionLoaderPropertyType.Int);
            cbcc58e4075781b681913cafad2a621f2.Add("CredentialConnectionConfig", ConnectionLoaderPropertyType.Enum);
            cbcc58e4075781b681913cafad2a621f2.Add("CredentialSecurityProvider", ConnectionLoaderPropertyType.Enum);
            cbcc58e4075781b681913cafad2a621f2.Add("UseExternalCredential", ConnectionLoaderPropertyType.Bool);
            // Each of the three message levels has its own Bool entry, so each flag is registered
            // and looked up under its own name.
            cbcc58e4075781b681913cafad2a621f2.Add("TreatInformationMessageFromSessionAsCritical", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("TreatWarningMessageFromSessionAsCritical", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("TreatErrorMessageFromSessionAsCritical", ConnectionLoaderPropertyType.Bool);
            // Layout
            cbcc58e4075781b681913cafad2a621f2.Add("Layout", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("LayoutMultiMonitor", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("LayoutVisibility", ConnectionLoaderPropertyType.String);
            cbcc58e4075781b681913cafad2a621f2.Add("LayoutLocation", ConnectionLoaderPropertyType.Bool);
            // GeneralProperty31 to GeneralProperty33 are registered like the named entries, as
            // Bool, Enum and String in that order.
            cbcc58e4075781b681913cafad2a621f2.Add("GeneralProperty31", ConnectionLoaderPropertyType.Bool);
            cbcc58e4075781b681913cafad2a621f2.Add("GeneralProperty32", ConnectionLoaderPropertyType.Enum);
            cbcc58e4075781b681913cafad2a621f2.Add("GeneralProperty33", ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Holds only two entries. Both also appear in the general table with the same types:
        /// ManageCredentials as String and RefreshThumbnailFrequency as Int.
        /// </summary>
        private static void InitializeSecurityPropertySetup()
        {
            ca309d7a748fd03da1d203653c42cf941.Add("ManageCredentials", ConnectionLoaderPropertyType.String);
            ca309d7a748fd03da1d203653c42cf941.Add("RefreshThumbnailFrequency", ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Adds ten entries to c3662e96108338eeb28ab96f84a9e9c90. The list matches
        /// InitializeVncPropertySetup name for name, type for type and in the same order, so
        /// editing one list without the other makes the two tables differ.
        /// </summary>
        private static void InitializeRdpPropertySetup()
        {
            c3662e96108338eeb28ab96f84a9e9c90.Add("ManageCredentials", ConnectionLoaderPropertyType.String);
            c3662e96108338eeb28ab96f84a9e9c90.Add("ScreenSizingSetting", ConnectionLoaderPropertyType.String);
            // FullScreen is registered as Int here, not Bool, and it is typed the same way in the
            // VNC table.
            c3662e96108338eeb28ab96f84a9e9c90.Add("FullScreen", ConnectionLoaderPropertyType.Int);
            c3662e96108338eeb28ab96f84a9e9c90.Add("RefreshThumbnailFrequency", ConnectionLoaderPropertyType.Int);
            c3662e96108338eeb28ab96f84a9e9c90.Add("KeyBoardHookSetting", ConnectionLoaderPropertyType.String);
            c3662e96108338eeb28ab96f84a9e9c90.Add("DesktopScale", ConnectionLoaderPropertyType.Int);
            c3662e96108338eeb28ab96f84a9e9c90.Add("GatewayMode", ConnectionLoaderPropertyType.Enum);
            c3662e96108338eeb28ab96f84a9e9c90.Add("Layout", ConnectionLoaderPropertyType.String);
            c3662e96108338eeb28ab96f84a9e9c90.Add("GatewayPort", ConnectionLoaderPropertyType.Int);
            c3662e96108338eeb28ab96f84a9e9c90.Add("GatewayProfile", ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills c24cbc5fbb1de86b89a41d9bf282f3f8e with the same ten name-and-type pairs as the RDP
        /// table, so the two tables hold identical pairs.
        /// </summary>
        private static void InitializeVncPropertySetup()
        {
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("ManageCredentials", ConnectionLoaderPropertyType.String);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("ScreenSizingSetting", ConnectionLoaderPropertyType.String);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("FullScreen", ConnectionLoaderPropertyType.Int);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("RefreshThumbnailFrequency", ConnectionLoaderPropertyType.Int);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("KeyBoardHookSetting", ConnectionLoaderPropertyType.String);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("DesktopScale", ConnectionLoaderPropertyType.Int);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("GatewayMode", ConnectionLoaderPropertyType.Enum);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("Layout", ConnectionLoaderPropertyType.String);
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("GatewayPort", ConnectionLoaderPropertyType.Int);
            // GatewayProfile closes the list as String, matching the last RDP entry.
            c24cbc5fbb1de86b89a41d9bf282f3f8e.Add("GatewayProfile", ConnectionLoaderPropertyType.String);
        }
    }
}

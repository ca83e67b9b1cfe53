/*
 * Builds a fixed table that pairs 85 connection property names with the
 * ConnectionLoaderPropertyType each one is given, by adding name and type pairs to the static
 * member c910f8efe25d8a3a1043f0d4a2ff486b5 of the partial ConnectionLoaderManager class. The
 * method takes no input and returns nothing, so its only effect is on that shared member. Any
 * lookup of these names in that member finds them only after this method has run. Five type values
 * are used: Int, String, Bool, Enum and Complex.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Being private, this can only be called from code inside ConnectionLoaderManager,
        /// including its other partial files. It adds entries without clearing or checking the
        /// collection first, so the result of a second call depends on how the member's Add handles
        /// a name that is already present.
        /// </summary>
        private static void AddConnectionPropertyTypes()
        {
            // Each call ties one exact property name string to one type value. The names are
            // stored exactly as written here, so any code that looks them up must use the same
            // spelling and casing unless the collection itself compares names differently.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("AllowedUsers", ConnectionLoaderPropertyType.Int);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("AllowedUsersPassword", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ArdItMate", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ArdPrinter", ConnectionLoaderPropertyType.Bool);
            // The Enum entries, starting here, mark names whose values are kept as one of a fixed
            // set of choices rather than as a plain number, flag or text.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("AutomaticScreenResolution", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("BitmapCacheEnabled", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("BitmapCachePersistenceMode", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("BitmapCachePersistenceSizeInMB", ConnectionLoaderPropertyType.Int);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ConnectToAdminConsole", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ConsoleSession", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisplayConnectionBar", ConnectionLoaderPropertyType.Int);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableCursorBlinking", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableCursorSettings", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableFullWindowDrag", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableMenuAnimations", ConnectionLoaderPropertyType.Bool);
            // This is the only entry in the list that uses Complex. Its suffixed relatives
            // DisablePrinterRedirection_2 and DisablePrinterRedirection_3 are separate keys and
            // get Bool and String instead.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisablePrinterRedirection", ConnectionLoaderPropertyType.Complex);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableThemes", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableTheming", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableWallpaper", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisplayConnectionBarPinned", ConnectionLoaderPropertyType.Int);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("EnableCredSspSupport", ConnectionLoaderPropertyType.Bool);
            // Short or unusual names such as PCB and PasswordContainsSCom are used here exactly as
            // they are spelled, as keys like all the others.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("PCB", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("PasswordContainsSCom", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectDevices", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectDirectX", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectPorts", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectPOSDevices", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectSmartCards", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("WindowsDomain", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RDPAddress", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectClipboard", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectDisks", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectDiskDrives", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectPrinters", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectSound", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("SecurityLayer", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("SoundQuality", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("SpecialPort", ConnectionLoaderPropertyType.String);
            // A name with a numeric suffix is a different key from its unsuffixed form, so
            // EnableCredSspSupport, EnableCredSspSupport_2 and EnableCredSspSupport_3 are three
            // entries that can each carry their own type (Bool, String and Bool here).
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("EnableCredSspSupport_2", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("UseMultimon", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("AltEnterFullscreenToggle", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("FullscreenTitle", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ShowFullWindowDrag", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ShowMenuAnimations", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ShowWallpaper", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ShowWindowContentsWhileDragging", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("ShowWindowsThemes", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("SmartSizing", ConnectionLoaderPropertyType.Enum);
            // SoundQuality_2 is kept apart from SoundQuality, which is added earlier, and both are
            // given String.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("SoundQuality_2", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("Themes", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("Wallpaper", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("WindowContentsWhileDragging", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("WindowsThemes", ConnectionLoaderPropertyType.Int);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("OpenOnConsoleSession", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("EnableCredSspSupport_3", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisablePrinterRedirection_2", ConnectionLoaderPropertyType.Bool);
            // The four size values from TotalWidth to WorkAreaHeight are registered as String, not
            // Int, so they carry that type even though they are measurements.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("TotalWidth", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("TotalHeight", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("WorkAreaWidth", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("WorkAreaHeight", ConnectionLoaderPropertyType.String);
            // The gateway group is registered with mixed types: Enum for GatewayHostname, String
            // for GatewayUsageMethod and GatewayCredentialsSource, and Bool for
            // GatewayCredentialType.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("GatewayHostname", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("GatewayUsageMethod", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisablePrinterRedirection_3", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectDrives", ConnectionLoaderPropertyType.Int);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("GatewayCredentialType", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("GatewayCredentialsSource", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DisableOutline", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("OutlineColor", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("OutlineTransparency", ConnectionLoaderPropertyType.Int);
            // DesktopWidth and DesktopHeight are given String as well, matching the total and work
            // area sizes above.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DesktopWidth", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("DesktopHeight", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("CheckAvailableResolution", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectSmartCardsAuthenticate", ConnectionLoaderPropertyType.Bool);
            // The RemoteApp names are all separate keys. RemoteApp_2 and RemoteAppProgram_2, added
            // later, are distinct from RemoteApp and RemoteAppProgram. RemoteAppArguments, further
            // down, differs from RemoteAppArgument by one letter and is also its own entry.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteApp", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteAppArgument", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteAppName", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteAppProgram", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteAppWorkingDir", ConnectionLoaderPropertyType.Enum);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectCameras", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectUsbDevices", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RedirectDirectXInputDevice", ConnectionLoaderPropertyType.Enum);
            // Here RemoteApp_2 gets Bool while RemoteAppProgram_2 gets Enum, so a suffixed name
            // does not share the type of the name it is based on.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteApp_2", ConnectionLoaderPropertyType.Bool);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteAppArguments", ConnectionLoaderPropertyType.String);
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("RemoteAppProgram_2", ConnectionLoaderPropertyType.Enum);
            // This is the last pair added. A new property needs its own line in this method with a
            // name not used above, because every string in the list is currently a distinct key.
            c910f8efe25d8a3a1043f0d4a2ff486b5.Add("PreventSessionLock", ConnectionLoaderPropertyType.Int);
        }
    }
}

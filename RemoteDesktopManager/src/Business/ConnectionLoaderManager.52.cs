/*
 * Fills two lookup tables that pair a name taken from Resources with the
 * ConnectionLoaderPropertyType of the value stored under it: one table for connection properties
 * and one for metadata entries. Each method is a flat run of Add calls with no branching, so a
 * table holds exactly the pairs written here, added in this order. The two tables are static state
 * of the partial class, and these methods only add to them and return nothing. Neither method
 * clears its table first, so calling one a second time repeats every one of its Add calls.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Registers every connection property name in one pass. Each key is the string returned by
        /// a Resources property, not the property's identifier. A lookup therefore matches the
        /// resource text in effect when this runs, and changing that text in the resource file
        /// changes the key.
        /// </summary>
        private static void InitializeNodeTypes()
        {
            // The kinds used in this method are String, Bool, Enum, Int and Complex. A new entry
            // needs one of these kinds, or a kind the code that reads the table can deal with.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Name, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_DoNotShowNameAsHint, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ConnectionType, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Icon, ConnectionLoaderPropertyType.Int);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ForceCreateNewTab, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_IsFavorite, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_BackgroundColorInt, ConnectionLoaderPropertyType.Int);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_IsConnected, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Group, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Macro, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_IsMaximized, ConnectionLoaderPropertyType.Bool);
            // This is the only entry of kind Complex in either table. Any handling written for
            // that kind applies to this one key alone.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_VirtualConnectionInfo, ConnectionLoaderPropertyType.Complex);
            // Password here and Password_64 further down are separate resource properties with
            // separate entries. If both resources ever held the same text, the second Add would
            // receive a key that is already present.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Password, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Colors, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Host, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Port, ConnectionLoaderPropertyType.Int);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_OpenOnStartup, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_FullScreen, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_IgnoreSslErrors, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ShowCursor, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_UserName, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Credentials, ConnectionLoaderPropertyType.String);
            // Each of the eight rectangle coordinates from here down is registered on its own
            // line. A coordinate's kind is therefore set by its own line alone and is not shared
            // across the group.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_LogicalRectangleStartX, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_LogicalRectangleStartY, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_LogicalRectangleWidth, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_LogicalRectangleHeight, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PhysicalRectangleStartX, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PhysicalRectangleStartY, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PhysicalRectangleWidth, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PhysicalRectangleHeight, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Browser, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Scale, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Endpoint, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Role, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Domain, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_WarningForFileDownload, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_WarningForFileUpload, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_FileDownloadFolder, ConnectionLoaderPropertyType.String);
            // AlwaysDownloadToTemp and LowQuality are registered as Enum rather than Bool.
            // Whatever consults the table gets Enum for these two names.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AlwaysDownloadToTemp, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_LowQuality, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutomaticallyClearTempDirectoryRdpWeb, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PrintAndSave, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PromptForPrint, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_EnablePrinterSupport, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_RedirectAudio, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutomaticReconnect, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_UsernameTransformation, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PasswordTransformation, ConnectionLoaderPropertyType.String);
            // The reconnection timeout, delay and delay-seconds names are three independent keys,
            // each with its own kind. Editing one of these lines leaves the other two unchanged.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ReconnectionTimeout, ConnectionLoaderPropertyType.Int);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ReconnectionDelay, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ReconnectionDelaySeconds, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_BlockSocialMediaSites, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_BlockPopup, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PopupApprovalList, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_JavaScriptApprovalList, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutomaticallyCountLayoutTable, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ClickLayoutTableOfTheNthCellList, ConnectionLoaderPropertyType.String);
            // TcpTunneling is an Enum entry, while RedirectPort on the next line is String. The
            // two are looked up separately even though they sit side by side.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_TcpTunneling, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_RedirectPort, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_OpenPasswordManagementUrlOptionsWhenDetected, ConnectionLoaderPropertyType.String);
            // PasswordGenerationLength is one of the few Int entries in this method, alongside
            // Icon, BackgroundColorInt, Port, ReconnectionTimeout and ExecutionTimeout_Secondes.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_PasswordGenerationLength, ConnectionLoaderPropertyType.Int);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_StartupProgram, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_QueryInformationPath, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_QueryVersionString, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_IsQueryInformationPathToggled, ConnectionLoaderPropertyType.String);
            // The kind here is String. A value that does not fit that kind has to be handled by the
            // parsing code that consults this table.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_SCPLocalDirectory, ConnectionLoaderPropertyType.String);
            // The SCP user name is a key of its own, distinct from UserName above. Both carry
            // String, but a lookup for one never returns the other's entry.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_SCPUserName, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Password_64, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_SCPRemoteDirectory, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_OpenHyperlinksWithCtrl, ConnectionLoaderPropertyType.Bool);
            // AutoLog, AutoLogDirectory, AutoLogFileName and AutoLogPath are four separate keys.
            // Only the path is registered as String here.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutoLog, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutoLogDirectory, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutoLogFileName, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutoLogPath, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_AutomaticDetectionTimeout, ConnectionLoaderPropertyType.Bool);
            // Encoding is an Enum entry. A value read under this name is classified as Enum, not
            // String, by whatever consults the table.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Encoding, ConnectionLoaderPropertyType.Enum);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ExeFile, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Arguments, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_Query, ConnectionLoaderPropertyType.Enum);
            // ExecutionTimeout and ExecutionTimeout_Secondes at the end of this method are
            // different keys with different kinds, Bool and Int. Removing or renaming one does not
            // affect the other.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ExecutionTimeout, ConnectionLoaderPropertyType.Bool);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ApplicationFile, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_StartIn, ConnectionLoaderPropertyType.String);
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_QueryArguments, ConnectionLoaderPropertyType.Enum);
            // This is the last entry of the property table. Anything appended after it runs after
            // every other Add in this method.
            c58dc3f224f5f2072531028298d02297c.Add(Resources.ConnectionLoader_ExecutionTimeout_Secondes, ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Registers the metadata names in a second table, kept apart from the property table. A
        /// metadata key and a property key are never held in the same collection, even if their
        /// resource texts were equal.
        /// </summary>
        private static void InitializeMetaTypes()
        {
            // All four metadata entries carry the Int kind. Adding a metadata name with another
            // kind would make it the first non-Int entry in this table.
            cb5ff0f3ee25e06b075ac79141509b83c.Add(Resources.ConnectionLoader_MetaI18nId, ConnectionLoaderPropertyType.Int);
            cb5ff0f3ee25e06b075ac79141509b83c.Add(Resources.ConnectionLoader_MetaRdmVersion, ConnectionLoaderPropertyType.Int);
            cb5ff0f3ee25e06b075ac79141509b83c.Add(Resources.ConnectionLoader_MetaBuildVersion, ConnectionLoaderPropertyType.Int);
            // BuildNumber is added last. Like the property table, this table gains its entries in
            // exactly the order of these Add calls.
            cb5ff0f3ee25e06b075ac79141509b83c.Add(Resources.ConnectionLoader_MetaBuildNumber, ConnectionLoaderPropertyType.Int);
        }
    }
}

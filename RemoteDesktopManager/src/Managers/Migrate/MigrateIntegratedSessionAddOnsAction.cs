/*
 * Turns application entries that embed one of three session add-ons into the matching built-in
 * session type: file explorer, Azure storage or VMRC. The target is picked by a case-insensitive
 * match on the subtype identifier. For a match, the type is switched and the subtype emptied. The
 * add-on XML is then parsed with that add-on's FromXml, its settings are copied field by field
 * onto the new type's settings object, and the add-on properties are cleared. Anything else
 * returns false with no change.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateIntegratedSessionAddOnsAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            // Stays false unless one of the three branches runs, so non-application entries and
            // unknown subtypes report no change.
            bool isMigrated = false;

            // After conversion the entry is no longer an Application, so a repeated call skips
            // every branch and returns false.
            if (connection.ConnectionType == ConnectionType.Application)
            {
                // Each branch is an else-if on the same subtype value, so at most one conversion
                // runs per call, checked in the order written.
                if (connection.ConnectionSubType.Equals("2B657353-30DC-411a-891D-8874E457F35F", StringComparison.OrdinalIgnoreCase))
                {
                    connection.ConnectionType = ConnectionType.FileExplorer;
                    connection.ConnectionSubType = string.Empty;

                    // The parse reads the add-on properties while they are still in place. They
                    // are emptied only after every field has been copied, because clearing them
                    // first would leave nothing to read.
                    var asAddOn = WindowsExplorerConfiguration.FromXml(connection.AddOn.Properties);

                    connection.FileExplorer.CloseSessionIfCannotNavigate = asAddOn.CloseSessionIfCannotNavigate;
                    connection.FileExplorer.Domain = asAddOn.Domain;
                    connection.FileExplorer.Folder = asAddOn.Folder;
                    connection.FileExplorer.HideNavigationPane = asAddOn.HideNavigationPane;
                    connection.FileExplorer.Host = asAddOn.Host;
                    // Credentials move with the host and folder, so the explorer settings hold the
                    // same user name, domain and password the add-on had.
                    connection.FileExplorer.Password = asAddOn.Password;
                    connection.FileExplorer.RunAsAdmin = asAddOn.RunAsAdmin;
                    connection.FileExplorer.ShowHiddenFiles = asAddOn.ShowHiddenFiles;
                    connection.FileExplorer.UseRemote = asAddOn.UseRemote;
                    connection.FileExplorer.UserName = asAddOn.UserName;
                    connection.FileExplorer.ViewStyle = asAddOn.ViewStyle;
                    connection.AddOn.Properties = string.Empty;
                    isMigrated = true;
                }
                else if (connection.ConnectionSubType.Equals("45CF16EE-81AF-42fd-8585-BDCB69E390A8", StringComparison.OrdinalIgnoreCase))
                {
                    connection.ConnectionType = ConnectionType.AzureStorage;
                    connection.ConnectionSubType = string.Empty;

                    var asAddOn = AzureStorageExplorerConfiguration.FromXml(connection.AddOn.Properties);

                    connection.AzureStorage.AccountName = asAddOn.AccountName;
                    // The shared key is copied as-is, and the add-on's own copy goes away when the
                    // properties are emptied below.
                    connection.AzureStorage.AccountSharedKey = asAddOn.AccountSharedKey;
                    connection.AzureStorage.Container = asAddOn.Container;
                    connection.AzureStorage.ForceNodeRefresh = asAddOn.ForceNodeRefresh;
                    connection.AzureStorage.LocalPath = asAddOn.LocalPath;
                    connection.AzureStorage.ShowFilesInTreeView = asAddOn.ShowFilesInTreeView;
                    connection.AzureStorage.ShowLocalFiles = asAddOn.ShowLocalFiles;
                    connection.AzureStorage.UseDevelopmentStorage = asAddOn.UseDevelopmentStorage;
                    connection.AzureStorage.UseSSL = asAddOn.UseSSL;

                    connection.AddOn.Properties = string.Empty;
                    isMigrated = true;
                }
                else if (connection.ConnectionSubType.Equals("0a58565b-e319-44ad-96ae-eeaf851ded46", StringComparison.OrdinalIgnoreCase))
                {
                    connection.ConnectionType = ConnectionType.VMRC;
                    connection.ConnectionSubType = string.Empty;

                    var asAddOn = VmrcConfiguration.FromXml(connection.AddOn.Properties);
                    connection.VMRC.AuthPassthrough = asAddOn.AuthPassthrough;
                    connection.VMRC.Domain = asAddOn.Domain;
                    connection.VMRC.Fullsreen = asAddOn.Fullsreen;
                    connection.VMRC.Hostname = asAddOn.Hostname;
                    connection.VMRC.Password = asAddOn.Password;
                    connection.VMRC.PromptForVMName = asAddOn.PromptForVMName;
                    connection.VMRC.UserName = asAddOn.UserName;
                    connection.VMRC.UseVMPlayer = asAddOn.UseVMPlayer;
                    connection.VMRC.VMid = asAddOn.VMid;
                    connection.VMRC.VMName = asAddOn.VMName;
                    connection.VMRC.VMPathAndFile = asAddOn.VMPathAndFile;
                    connection.VMRC.VMWareConsole = asAddOn.VMWareConsole;
                    // After this the add-on XML is gone, and the VMRC fields copied above are all
                    // that remains of it.
                    connection.AddOn.Properties = string.Empty;
                    isMigrated = true;
                }
            }

            return isMigrated;
        }
    }
}

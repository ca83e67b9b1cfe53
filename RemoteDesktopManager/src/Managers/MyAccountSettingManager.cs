/*
 * Builds a fixed, in-memory registry of account-setting descriptors and answers lookups by
 * settings type. The static constructor calls Initialize once, and Initialize registers each
 * supported type through one of four overloads. Three of the overloads differ only in which type
 * manager turns a connection, credential-resolver or sync enum into the descriptor's
 * ExcludedTypeID. The fourth creates and stores the descriptor, and the other three delegate to
 * it. After initialization the list is only read, through Descriptors, Find and GetExcludedTypeID.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class MyAccountSettingManager
{
    /// <summary>
    /// Shared registry that only RegisterDescriptor appends to; its order is the order of the calls
    /// in Initialize, and Descriptors returns entries in that order.
    /// </summary>
    private static readonly List<MyAccountSettingsDescriptor> descriptors = [];

    /// <summary>
    /// The runtime runs this once, before the first access to any static member, so every public
    /// lookup sees the fully populated list.
    /// </summary>
    static MyAccountSettingManager()
    {
        Initialize();
    }

    /// <summary>
    /// Each call copies the list into a new array, so callers can reorder or replace entries in the
    /// result without touching the registry.
    /// </summary>
    public static MyAccountSettingsDescriptor[] Descriptors => descriptors.ToArray();

    /// <summary>
    /// Scans the list and returns the first descriptor whose type matches; List.Find yields null
    /// when none matches, which GetExcludedTypeID absorbs with the null-conditional operator.
    /// </summary>
    public static MyAccountSettingsDescriptor Find(MyAccountSettingsType myAccountSettingsType)
    {
        return descriptors.Find(descriptor => descriptor.MyAccountSettingsType == myAccountSettingsType);
    }

    /// <summary>
    /// Returns null in two cases: the type was never registered, or it was registered without an
    /// ID, as ServiceNow is.
    /// </summary>
    public static string? GetExcludedTypeID(MyAccountSettingsType myAccountSettingsType)
    {
        return Find(myAccountSettingsType)?.ExcludedTypeID;
    }

    /// <summary>
    /// The C# compiler picks the overload from the fourth argument's type: ConnectionType,
    /// CredentialResolverConnectionType and SyncConnectionType go to wrappers that compute
    /// ExcludedTypeID, while a MyAccountSettingsCategory goes straight to the base overload. An
    /// omitted category becomes MyAccountSettingsCategory.None.
    /// </summary>
    private static void Initialize()
    {
        RegisterDescriptor(SvgNames.Azure, StaticResources.Azure, MyAccountSettingsType.Azure, ConnectionType.Azure, MyAccountSettingsCategory.Cloud);
        RegisterDescriptor(SvgNames.AzureKeyVault, StaticResources.AzureKeyVault, MyAccountSettingsType.AzureKeyVaultService, CredentialResolverConnectionType.AzureKeyVault);
        RegisterDescriptor(SvgNames.BeyondTrustPasswordSafe, StaticResources.BeyondTrustPasswordSafe, MyAccountSettingsType.BeyondTrustPasswordSafe, CredentialResolverConnectionType.BeyondTrustPasswordSafe, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.Bitwarden, StaticResources.Bitwarden, MyAccountSettingsType.Bitwarden, CredentialResolverConnectionType.Bitwarden);
        RegisterDescriptor(SvgNames.BoxNet, StaticResources.Box, MyAccountSettingsType.Box, ConnectionType.Box, MyAccountSettingsCategory.CloudStorage);
        RegisterDescriptor(SvgNames.Centrify, StaticResources.Centrify, MyAccountSettingsType.CentrifyVault, CredentialResolverConnectionType.Centrify, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.CyberArk, StaticResources.CyberArkPVWA, MyAccountSettingsType.CyberArk, CredentialResolverConnectionType.CyberArk, MyAccountSettingsCategory.PAM);
        // This passes the same CredentialResolverConnectionType.CyberArk as the line above, so
        // both descriptors get the same ExcludedTypeID; Find still tells them apart by their
        // settings type.
        RegisterDescriptor(SvgNames.CyberArkAim, StaticResources.CyberArkAim, MyAccountSettingsType.CyberArkAim, CredentialResolverConnectionType.CyberArk, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.CyberArkPSM, StaticResources.CyberArkPSMServer, MyAccountSettingsType.CyberArkPSM, CredentialResolverConnectionType.CyberArkPSM, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.Dashlane, StaticResources.Dashlane, MyAccountSettingsType.Dashlane, CredentialResolverConnectionType.Dashlane);
        RegisterDescriptor(SvgNames.Hub, StaticResources.HubBusiness, MyAccountSettingsType.Hub, CredentialResolverConnectionType.Hub);
        RegisterDescriptor(SvgNames.HubPersonal, StaticResources.HubPersonal, MyAccountSettingsType.HubPersonal, CredentialResolverConnectionType.HubPersonal);
        RegisterDescriptor(SvgNames.DPS, StaticResources.BRAROVAN, MyAccountSettingsType.DPS, CredentialResolverConnectionType.DPS);
        RegisterDescriptor(SvgNames.DropBox, StaticResources.DropBoxPasswords, MyAccountSettingsType.DropBox, CredentialResolverConnectionType.DropBox);
        RegisterDescriptor(SvgNames.BRAROVANPam, StaticResources.DaldevelPasswordServerPAM, MyAccountSettingsType.BRAROVANPam, CredentialResolverConnectionType.DaldevelPAM, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.GoogleDrive, StaticResources.GoogleDrive, MyAccountSettingsType.GoogleDrive, ConnectionType.GoogleDrive, MyAccountSettingsCategory.CloudStorage);
        RegisterDescriptor(SvgNames.HashiCorpVault, StaticResources.HashiCorpVault, MyAccountSettingsType.HashiCorpVault, CredentialResolverConnectionType.HashiCorpVault);
        RegisterDescriptor(SvgNames.HubPam, StaticResources.DaldevelHubPAM, MyAccountSettingsType.HubPAM, CredentialResolverConnectionType.HubPam, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.Kaspersky, StaticResources.KasperskyPasswordManager, MyAccountSettingsType.Kaspersky, CredentialResolverConnectionType.Kaspersky);
        RegisterDescriptor(SvgNames.Keepass, StaticResources.KeePass, MyAccountSettingsType.Keepass, CredentialResolverConnectionType.Keepass);
        RegisterDescriptor(SvgNames.Keeper, StaticResources.Keeper, MyAccountSettingsType.Keeper, CredentialResolverConnectionType.Keeper);
        RegisterDescriptor(SvgNames.Lansweeper, StaticResources.Lansweeper, MyAccountSettingsType.Lansweeper, SyncConnectionType.Lansweeper, MyAccountSettingsCategory.Cloud);
        RegisterDescriptor(SvgNames.LastPass, StaticResources.LastPass, MyAccountSettingsType.LastPass, CredentialResolverConnectionType.LastPass);
        RegisterDescriptor(SvgNames.MatesoPasswordSafe, StaticResources.MatesoPasswordSafe, MyAccountSettingsType.MatesoPasswordSafe, CredentialResolverConnectionType.Mateso);
        RegisterDescriptor(SvgNames.OneDrive, StaticResources.OneDrive, MyAccountSettingsType.OneDrive, ConnectionType.OneDrive, MyAccountSettingsCategory.CloudStorage);
        RegisterDescriptor(SvgNames.OneIdentitySafeguard, StaticResources.OneIdentitySafeguard, MyAccountSettingsType.OneIdentitySafeguard, CredentialResolverConnectionType.OneIdentitySafeguard);
        RegisterDescriptor(SvgNames.OnePassword, StaticResources.OnePassword, MyAccountSettingsType.OnePassword, CredentialResolverConnectionType.OnePassword);
        RegisterDescriptor(SvgNames.PassPortal, StaticResources.PassPortalAccount, MyAccountSettingsType.PassPortal, CredentialResolverConnectionType.PassPortal, MyAccountSettingsCategory.Documentation);
        RegisterDescriptor(SvgNames.PasswordDepot, StaticResources.PasswordDepot, MyAccountSettingsType.PasswordDepot, CredentialResolverConnectionType.PasswordDepot);
        RegisterDescriptor(SvgNames.Passwordstate, StaticResources.Passwordstate, MyAccountSettingsType.Passwordstate, CredentialResolverConnectionType.Passwordstate, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.PleasantPasswordServer, StaticResources.PleasantPasswordServer, MyAccountSettingsType.PleasantPasswordServer, CredentialResolverConnectionType.PPS);
        RegisterDescriptor(SvgNames.PMPro, StaticResources.PMProManager, MyAccountSettingsType.PMPro, CredentialResolverConnectionType.PMPro);
        RegisterDescriptor(SvgNames.ProtonPass, StaticResources.ProtonPass, MyAccountSettingsType.ProtonPass, CredentialResolverConnectionType.ProtonPass);
        RegisterDescriptor(SvgNames.Psono, StaticResources.Psono, MyAccountSettingsType.Psono, CredentialResolverConnectionType.Psono);
        RegisterDescriptor(SvgNames.RoboForm, StaticResources.RoboForm, MyAccountSettingsType.RoboForm, CredentialResolverConnectionType.RoboForm);
        RegisterDescriptor(SvgNames.RSASecurID, StaticResources.RSASecurID, MyAccountSettingsType.RSASecurID, CredentialResolverConnectionType.RSASecurID);
        RegisterDescriptor(SvgNames.SecretServer, StaticResources.SecretServer, MyAccountSettingsType.SecretServer, CredentialResolverConnectionType.SecretServer, MyAccountSettingsCategory.PAM);
        RegisterDescriptor(SvgNames.Teampass, StaticResources.TeamPass, MyAccountSettingsType.Teampass, CredentialResolverConnectionType.Teampass);
        // Only a category is passed here, so this resolves to the base overload and ExcludedTypeID
        // stays null.
        RegisterDescriptor(SvgNames.ServiceNow, StaticResources.ServiceNow, MyAccountSettingsType.ServiceNow, MyAccountSettingsCategory.Service);
        // From here on, the ID is passed as a literal string to the base overload rather than
        // looked up from a type manager.
        RegisterDescriptor(SvgNames.Confluence, StaticResources.Confluence, MyAccountSettingsType.Confluence, MyAccountSettingsCategory.Documentation, "CONFLUENCE");
        // This and the following entries take their display text from UIResources labels instead
        // of StaticResources.
        RegisterDescriptor(SvgNames.Documentation, UIResources.lblDocumentation, MyAccountSettingsType.Documentation, MyAccountSettingsCategory.Documentation, "DOCUMENTATION");
        RegisterDescriptor(SvgNames.HomePage, UIResources.lblHomePage, MyAccountSettingsType.HomePage, MyAccountSettingsCategory.Cloud, "HOMEPAGE");
        RegisterDescriptor(SvgNames.InventoryManagement, UIResources.gbInventoryManagement, MyAccountSettingsType.InventoryManagement, MyAccountSettingsCategory.Cloud, "INVENTORYMANAGEMENT");
        RegisterDescriptor(SvgNames.RemoteManagement, UIResources.lblRemoteManagement, MyAccountSettingsType.RemoteManagement, MyAccountSettingsCategory.Cloud, "REMOTEMANAGEMENT");
    }

    /// <summary>
    /// Registers through the base overload without an ID, then assigns the ID from
    /// SyncTypeManager.GetTypeID with string.Empty as the second argument. That assignment is the
    /// only place the ID is set for sync types.
    /// </summary>
    private static void RegisterDescriptor(string svgName, string text, MyAccountSettingsType myAccountSettingsType, SyncConnectionType connectionType, MyAccountSettingsCategory myAccountSettingsCategory = MyAccountSettingsCategory.None)
    {
        RegisterDescriptor(svgName, text, myAccountSettingsType, myAccountSettingsCategory).ExcludedTypeID = SyncTypeManager.GetTypeID(connectionType, string.Empty);
    }

    /// <summary>
    /// Same pattern as the sync wrapper, but the ID comes from ConnectionTypeManager for
    /// ConnectionType values.
    /// </summary>
    private static void RegisterDescriptor(string svgName, string text, MyAccountSettingsType myAccountSettingsType, ConnectionType connectionType, MyAccountSettingsCategory myAccountSettingsCategory = MyAccountSettingsCategory.None)
    {
        RegisterDescriptor(svgName, text, myAccountSettingsType, myAccountSettingsCategory).ExcludedTypeID = ConnectionTypeManager.GetTypeID(connectionType, string.Empty);
    }

    /// <summary>
    /// Same pattern again, with CredentialTypeManager supplying the ID for credential-resolver
    /// types.
    /// </summary>
    private static void RegisterDescriptor(string svgName, string text, MyAccountSettingsType myAccountSettingsType, CredentialResolverConnectionType credentialResolverConnectionType, MyAccountSettingsCategory myAccountSettingsCategory = MyAccountSettingsCategory.None)
    {
        RegisterDescriptor(svgName, text, myAccountSettingsType, myAccountSettingsCategory).ExcludedTypeID = CredentialTypeManager.GetTypeID(credentialResolverConnectionType, string.Empty);
    }

    /// <summary>
    /// Returns the instance it just stored. Because the wrappers assign a property on the returned
    /// value, the descriptor must be a reference type, so their later ExcludedTypeID assignment
    /// shows up in the list entry.
    /// </summary>
    private static MyAccountSettingsDescriptor RegisterDescriptor(string svgName, string text, MyAccountSettingsType myAccountSettingsType, MyAccountSettingsCategory myAccountSettingsCategory = MyAccountSettingsCategory.None, string? excludedTypeID = default)
    {
        MyAccountSettingsDescriptor descriptor = new()
        {
            MyAccountSettingsType = myAccountSettingsType,
            Category = myAccountSettingsCategory,
            Text = text,
            SvgName = svgName,
            ExcludedTypeID = excludedTypeID,
        };
        
        // Nothing checks for duplicates; a second registration of the same settings type would be
        // appended, but Find would keep returning the first one.
        descriptors.Add(descriptor);

        return descriptor;
    }
}

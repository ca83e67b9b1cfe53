/*
 * Fills two static name-to-tag collections of ConnectionLoaderManager with pairs that match a
 * DatabaseConnection member name to a ConnectionLoaderPropertyType value.
 * InitializePropertyDefinitionsPart adds 106 pairs to cb2e6dd7c1afbd3c9de85480315b637b3, and
 * InitializeDynamicPropertyDefinitionsPart adds one pair to ce4216068f744d125a5abd2c2a1e5b953.
 * Neither method reads, clears or checks its collection first, so each call adds its full set
 * again. The keys come from nameof and follow the members at compile time, but the tag beside each
 * key is written by hand on its line.
 */
using System;
using System.Security.Principal;
using MamSettings = Daldevel.RemoteDesktopManager.Data.Adapters.Mam.MamSettings;

namespace Daldevel.RemoteDesktopManager.Business
{
    // ReSharper disable once UnusedMember.Global
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Adds the main set of 106 pairs to cb2e6dd7c1afbd3c9de85480315b637b3, one Add per
        /// DatabaseConnection member, in the order written. It does not clear or test the
        /// collection first, so a second call repeats every Add with the same keys, and the
        /// collection's own Add decides what a repeated name does. Because it is private and static
        /// in a partial class, only code inside ConnectionLoaderManager can run it, whether in this
        /// file or in another declaration of the class.
        /// </summary>
        private static void InitializePropertyDefinitionsPart()
        {
            // Each key is the string nameof gives at compile time, which is the bare member name
            // with no type prefix. For example, nameof(DatabaseConnection.ConnectionType) becomes
            // "ConnectionType", so this entry is ("ConnectionType", String). Renaming the member
            // through the compiler's symbols updates the key, and removing the member makes this
            // line fail to compile instead of leaving a stale string.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ConnectionType), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.RealLocalConnectionToken), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Color), ConnectionLoaderPropertyType.String);
            // The tag is not worked out from the member, because nameof carries only the name and
            // never its declared type. The ConnectionLoaderPropertyType stored is exactly the one
            // written on this line, and changing a member's type in DatabaseConnection leaves this
            // entry unchanged.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ConnectionToken), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.CreateTime), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.CreatedFromToken), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Group), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Host), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Description), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ExportPath), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Icon), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImageBase64), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ExAdapterDependentConnectionToken), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ExAdapterSpecialType), ConnectionLoaderPropertyType.Enum);
            // This is the only entry in the file tagged ByteArray, so any code that branches on
            // that tag finds just the name "IsExAdapterDependent" under it in this set.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.IsExAdapterDependent), ConnectionLoaderPropertyType.ByteArray);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SupportsCloudSettings), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImageBuffer), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.LastModifiedByLogin), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ModifiedTime), ConnectionLoaderPropertyType.Bool);
            // This is the first of eight entries tagged Int in this method. The others are
            // PromptSecondaryPasswordOnId, SecondaryUserName, PromptPassword,
            // DependentExAdapterConnectionToken, RemoveFocusOnHide, OutputType and
            // SourceReadWrite.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.MustInsert), ConnectionLoaderPropertyType.Int);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Name), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.NestedLevel), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.NoCredential), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.NotesUpd), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.NotesShared), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PromptCredentials), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Favorite), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PromptSecondaryPassword), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryOpenInTab), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PromptSecondaryPasswordOnId), ConnectionLoaderPropertyType.Int);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryUserPassword), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryVerifyPassword), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryUserName), ConnectionLoaderPropertyType.Int);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryUsePrimaryPassword), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryUseWindowsAuthUser), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SecondaryUserDomain), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.NotUseSecondaryCredential), ConnectionLoaderPropertyType.Bool);
            // This is the only entry here tagged Complex, so "IsDeleted" is the single name in
            // this set that a lookup by that tag will return.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.IsDeleted), ConnectionLoaderPropertyType.Complex);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Id), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.GroupRef), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.GroupId), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PromptPassword), ConnectionLoaderPropertyType.Int);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UseNestedSettings), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PromptUserName), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.IgnoreMasterPassword), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Modified), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UserPassword), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Verified), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UserDomain), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.IsInQuickConnection), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Port), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UseWindowsAuthUser), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UserName), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.MarksAsTemplate), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.CredentialConnectionToken), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.HasCredentialConnection), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.AutomaticResize), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.AutomaticResolutionWidth), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.AutomaticResolutionHeight), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UseFolderSharedCredentials), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.AutomaticHighDpi), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ManageHighDpiOnlyInFullScreen), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UseFolderSharedFederatedCredential), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UseFederatedCredential), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.EnableInternetWarning), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PowerShellRemoteMachine), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.OverrideInternetWarning), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ConnectWhenSelected), ConnectionLoaderPropertyType.Bool);
            // nameof keeps the member's exact casing, so the key is
            // "Removeusernamewhenpassworddomain" with its run of lower-case words. A lookup that
            // builds the name with different casing matches only if the collection compares keys
            // without regard to case.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Removeusernamewhenpassworddomain), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Bringmacrowinfront), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.AlwaysOnTop), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Maximized), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.RunAsMDIChild), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.CustomConnectionType), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.DependentExAdapterConnectionToken), ConnectionLoaderPropertyType.Int);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.DependentExternalAdapterVisibilityEnum), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.UsePrivateIP), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.InstancesGroup), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.OpenInDesktopManagerTab), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.GroupName), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ParentName), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ExpireDays), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.TagList), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.HasExecutionConditions), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.EnableKeyboardHook), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.RemoveFocusOnHide), ConnectionLoaderPropertyType.Int);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PreventShowConsole), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SqlServerPort), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.LogonDatabase), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ColumnEncryption), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.OutputType), ConnectionLoaderPropertyType.Int);
            // The Imaging-prefixed names in this run are DatabaseConnection members separate from
            // the unprefixed ScriptTypeDatabase, ExecuteWithParameters, RunScript and
            // SourceReadWrite that follow, so each gets its own key. For example,
            // "ImagingRunScript" and "RunScript" are two distinct entries and never collide.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingInstance), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingSourceReadWrite), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingScriptTypeDatabase), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingTrustedConnection), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingExecuteWithParameters), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingRunScript), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingPgpEncryption), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingQueryOnly), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ImagingUpperScriptTypeDatabase), ConnectionLoaderPropertyType.Bool);
            // The key here is "Trustedconnection" with a lower-case c, while the entry above is
            // "ImagingTrustedConnection" with an upper-case C. The two are distinct names, and
            // each keeps its own casing as written on the member.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.Trustedconnection), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ScriptTypeDatabase), ConnectionLoaderPropertyType.Enum);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.ExecuteWithParameters), ConnectionLoaderPropertyType.Bool);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.PGPEncryption), ConnectionLoaderPropertyType.String);
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.RunScript), ConnectionLoaderPropertyType.Enum);
            // This is the last of the 106 entries. Nothing in this file lists DatabaseConnection's
            // members by itself, so a member gets a key in either collection only if an Add line
            // names it.
            cb2e6dd7c1afbd3c9de85480315b637b3.Add(nameof(DatabaseConnection.SourceReadWrite), ConnectionLoaderPropertyType.Int);
        }

        /// <summary>
        /// Fills ce4216068f744d125a5abd2c2a1e5b953, a collection separate from the one filled
        /// above, with a single pair. Like the method above, it adds without checking for an
        /// existing key, so each call adds "TerminalKeyMapping" once more.
        /// </summary>
        private static void InitializeDynamicPropertyDefinitionsPart()
        {
            // nameof gives "TerminalKeyMapping", which is tagged String. Among the pairs added in
            // this file, this name appears only in this collection and not in the main set, so a
            // lookup that searches only cb2e6dd7c1afbd3c9de85480315b637b3 will not find it.
            ce4216068f744d125a5abd2c2a1e5b953.Add(nameof(DatabaseConnection.TerminalKeyMapping), ConnectionLoaderPropertyType.String);
        }
    }
}

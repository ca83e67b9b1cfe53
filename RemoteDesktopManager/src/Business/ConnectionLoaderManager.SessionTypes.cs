/*
 * Fills two lookup tables that pair a property name, given as literal text, with a
 * ConnectionLoaderPropertyType tag. AddSessionPropertyTypes adds 109 names to
 * c9f67dad9ec476bb30e59f78ffb795882 and AddDefaultPropertyTypes adds 19 names to
 * c968c5fa306a2119b764e476c28642d10. Only names and tags are stored, never values. No name appears
 * twice, either within one method or across the two. Six tag members are used: Int, String,
 * Complex, Enum, Bool and ByteArray.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Makes one Add call per name, straight through with no branches, so the table always gets
        /// the same 109 entries in the same order. The method does not clear or check
        /// c9f67dad9ec476bb30e59f78ffb795882 first, so what a second call does depends on how that
        /// collection's Add treats a name it already holds. The trailing numbers are zero-based
        /// counts of the calls, so inserting an entry in the middle shifts every later number.
        /// </summary>
        private static void AddSessionPropertyTypes()
        {
            // Each key is the exact string written here, so renaming a property elsewhere does not
            // rename its entry, and a respelled name such as "Id" versus "ID" is a different key.
            c9f67dad9ec476bb30e59f78ffb795882.Add("Id", ConnectionLoaderPropertyType.Int); //0
            c9f67dad9ec476bb30e59f78ffb795882.Add("DataSourceId", ConnectionLoaderPropertyType.Int); //1
            c9f67dad9ec476bb30e59f78ffb795882.Add("Name", ConnectionLoaderPropertyType.String); //2
            // Credentials is one of just two names in either method tagged Complex; the other is
            // URIWithoutToolBar further down.
            c9f67dad9ec476bb30e59f78ffb795882.Add("Credentials", ConnectionLoaderPropertyType.Complex); //3
            c9f67dad9ec476bb30e59f78ffb795882.Add("Host", ConnectionLoaderPropertyType.String); //4
            // Group and IconName are tagged Enum; this table records only the tag, not which enum
            // type applies or what values it may take.
            c9f67dad9ec476bb30e59f78ffb795882.Add("Group", ConnectionLoaderPropertyType.Enum); //5
            c9f67dad9ec476bb30e59f78ffb795882.Add("Description", ConnectionLoaderPropertyType.String); //6
            c9f67dad9ec476bb30e59f78ffb795882.Add("Comment", ConnectionLoaderPropertyType.String); //7
            c9f67dad9ec476bb30e59f78ffb795882.Add("SortOrder", ConnectionLoaderPropertyType.String); //8
            c9f67dad9ec476bb30e59f78ffb795882.Add("IconName", ConnectionLoaderPropertyType.Enum); //9
            // The three Vault names sit together here, but VaultFileReadOnly is added much later,
            // so the order of entries does not group related names.
            c9f67dad9ec476bb30e59f78ffb795882.Add("VaultFileName", ConnectionLoaderPropertyType.String); //10
            c9f67dad9ec476bb30e59f78ffb795882.Add("VaultUserName", ConnectionLoaderPropertyType.String); //11
            c9f67dad9ec476bb30e59f78ffb795882.Add("VaultPassword", ConnectionLoaderPropertyType.Enum); //12
            // ExternalVariableKeys and ExternalVariableNames get separate tags. The later
            // ExternalVariableUsernameKey and ExternalVariablePasswordKey are separate keys as
            // well.
            c9f67dad9ec476bb30e59f78ffb795882.Add("ExternalVariableKeys", ConnectionLoaderPropertyType.String); //13
            c9f67dad9ec476bb30e59f78ffb795882.Add("ExternalVariableNames", ConnectionLoaderPropertyType.Enum); //14
            // UseGateway and GatewayConnectionId are session-table keys. GatewayLogin and
            // GatewayPassword go into the other table, so a lookup in one table does not find the
            // other table's gateway names.
            c9f67dad9ec476bb30e59f78ffb795882.Add("UseGateway", ConnectionLoaderPropertyType.String); //15
            c9f67dad9ec476bb30e59f78ffb795882.Add("GatewayConnectionId", ConnectionLoaderPropertyType.Bool); //16
            // Creation, modification and access each have a date name and a user name. Each name
            // has its own tag, so changing one does not change its partner.
            c9f67dad9ec476bb30e59f78ffb795882.Add("CreationDate", ConnectionLoaderPropertyType.Bool); //17
            c9f67dad9ec476bb30e59f78ffb795882.Add("CreatedByUser", ConnectionLoaderPropertyType.Int); //18
            c9f67dad9ec476bb30e59f78ffb795882.Add("ModificationDate", ConnectionLoaderPropertyType.Bool); //19
            c9f67dad9ec476bb30e59f78ffb795882.Add("ModifiedByUser", ConnectionLoaderPropertyType.String); //20
            c9f67dad9ec476bb30e59f78ffb795882.Add("AccessDate", ConnectionLoaderPropertyType.Enum); //21
            c9f67dad9ec476bb30e59f78ffb795882.Add("AccessedByUser", ConnectionLoaderPropertyType.String); //22
            c9f67dad9ec476bb30e59f78ffb795882.Add("CredentialsConnectionId", ConnectionLoaderPropertyType.String); //23
            c9f67dad9ec476bb30e59f78ffb795882.Add("Template", ConnectionLoaderPropertyType.String); //24
            c9f67dad9ec476bb30e59f78ffb795882.Add("Color", ConnectionLoaderPropertyType.Enum); //25
            // RDP names are spread through the list rather than kept in one block. Searching for
            // the "RDP" prefix is the reliable way to find them all before editing.
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPAdministrativeMode", ConnectionLoaderPropertyType.String); //26
            c9f67dad9ec476bb30e59f78ffb795882.Add("NetUseMode", ConnectionLoaderPropertyType.String); //27
            c9f67dad9ec476bb30e59f78ffb795882.Add("DataSourceHashCode", ConnectionLoaderPropertyType.Bool); //28
            c9f67dad9ec476bb30e59f78ffb795882.Add("GeneralDefaultValueMode", ConnectionLoaderPropertyType.Bool); //29
            // URI and URIValidateCertificate are added here, while URIIncognito and
            // URIWithoutToolBar come near the end of the method.
            c9f67dad9ec476bb30e59f78ffb795882.Add("URI", ConnectionLoaderPropertyType.String); //30
            c9f67dad9ec476bb30e59f78ffb795882.Add("URIValidateCertificate", ConnectionLoaderPropertyType.Bool); //31
            c9f67dad9ec476bb30e59f78ffb795882.Add("MacAddress", ConnectionLoaderPropertyType.String); //32
            c9f67dad9ec476bb30e59f78ffb795882.Add("BroadcastAddress", ConnectionLoaderPropertyType.String); //33
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPFullScreen", ConnectionLoaderPropertyType.Bool); //34
            // Port and RDPPort are two distinct keys with their own tags.
            c9f67dad9ec476bb30e59f78ffb795882.Add("Port", ConnectionLoaderPropertyType.Int); //35
            c9f67dad9ec476bb30e59f78ffb795882.Add("ExecutionDuration", ConnectionLoaderPropertyType.String); //36
            c9f67dad9ec476bb30e59f78ffb795882.Add("Command", ConnectionLoaderPropertyType.Int); //37
            c9f67dad9ec476bb30e59f78ffb795882.Add("CommandString", ConnectionLoaderPropertyType.Enum); //38
            // The ApplicationType, Path, Parameters, WorkingDir and WorkingDirMode entries are
            // added in that order, followed by the two NestedApplication names.
            c9f67dad9ec476bb30e59f78ffb795882.Add("ApplicationType", ConnectionLoaderPropertyType.String); //39
            c9f67dad9ec476bb30e59f78ffb795882.Add("ApplicationPath", ConnectionLoaderPropertyType.String); //40
            c9f67dad9ec476bb30e59f78ffb795882.Add("ApplicationParameters", ConnectionLoaderPropertyType.String); //41
            c9f67dad9ec476bb30e59f78ffb795882.Add("ApplicationWorkingDir", ConnectionLoaderPropertyType.Bool); //42
            c9f67dad9ec476bb30e59f78ffb795882.Add("ApplicationWorkingDirMode", ConnectionLoaderPropertyType.String); //43
            c9f67dad9ec476bb30e59f78ffb795882.Add("SkipInheriteCredentialsToParent", ConnectionLoaderPropertyType.String); //44
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPRestrictedAdministrationMode", ConnectionLoaderPropertyType.String); //45
            c9f67dad9ec476bb30e59f78ffb795882.Add("NestedApplicationMode", ConnectionLoaderPropertyType.String); //46
            c9f67dad9ec476bb30e59f78ffb795882.Add("NestedApplicationParameters", ConnectionLoaderPropertyType.Enum); //47
            c9f67dad9ec476bb30e59f78ffb795882.Add("LocalValues", ConnectionLoaderPropertyType.Bool); //48
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPConsoleMode", ConnectionLoaderPropertyType.String); //49
            c9f67dad9ec476bb30e59f78ffb795882.Add("ResolutionMode", ConnectionLoaderPropertyType.String); //50
            c9f67dad9ec476bb30e59f78ffb795882.Add("ResolutionWidth", ConnectionLoaderPropertyType.String); //51
            c9f67dad9ec476bb30e59f78ffb795882.Add("ResolutionHeight", ConnectionLoaderPropertyType.Int); //52
            // SessionGroup, SessionGroupIdList, SessionGroupDescription and
            // SessionGroupHasRecording are four independent keys; none is derived from another.
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPPort", ConnectionLoaderPropertyType.Bool); //53
            c9f67dad9ec476bb30e59f78ffb795882.Add("DataSourceDescription", ConnectionLoaderPropertyType.Bool); //54
            c9f67dad9ec476bb30e59f78ffb795882.Add("SessionGroupIdList", ConnectionLoaderPropertyType.Bool); //55
            c9f67dad9ec476bb30e59f78ffb795882.Add("SessionGroup", ConnectionLoaderPropertyType.Bool); //56
            c9f67dad9ec476bb30e59f78ffb795882.Add("SessionGroupDescription", ConnectionLoaderPropertyType.Enum); //57
            c9f67dad9ec476bb30e59f78ffb795882.Add("SessionGroupHasRecording", ConnectionLoaderPropertyType.Bool); //58
            c9f67dad9ec476bb30e59f78ffb795882.Add("Protocol", ConnectionLoaderPropertyType.Bool); //59
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnableCacheBitmap", ConnectionLoaderPropertyType.Bool); //60
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnableFontSmoothing", ConnectionLoaderPropertyType.Bool); //61
            // The Email names are cased as they stand, "EMailFormat" versus "EmailTo". Because
            // keys are literal text, a lookup has to use exactly this spelling.
            c9f67dad9ec476bb30e59f78ffb795882.Add("EMailFormat", ConnectionLoaderPropertyType.Bool); //62
            c9f67dad9ec476bb30e59f78ffb795882.Add("EmailTo", ConnectionLoaderPropertyType.Bool); //63
            c9f67dad9ec476bb30e59f78ffb795882.Add("EmailCC", ConnectionLoaderPropertyType.Enum); //64
            c9f67dad9ec476bb30e59f78ffb795882.Add("EmailBCC", ConnectionLoaderPropertyType.String); //65
            c9f67dad9ec476bb30e59f78ffb795882.Add("EncryptionAlgorithm", ConnectionLoaderPropertyType.String); //66
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPNetworkLevelAuthentication", ConnectionLoaderPropertyType.Bool); //67
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnableTheming", ConnectionLoaderPropertyType.Bool); //68
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnablePersistenBitmapCaching", ConnectionLoaderPropertyType.String); //69
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnableDesktopComposition", ConnectionLoaderPropertyType.String); //70
            // SQLServer and SQLDatabase start the SQL names. SQLLogin, SQLPassword, the
            // SQLConnectionMethod group, SQLLoginORWindows and MySQLSSLMode follow at later
            // positions.
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLServer", ConnectionLoaderPropertyType.String); //71
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLDatabase", ConnectionLoaderPropertyType.String); //72
            // RDPAdministrativeModeOverride carries the only ByteArray tag in either method. It is
            // a separate key from RDPAdministrativeMode, and each keeps its own tag.
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPAdministrativeModeOverride", ConnectionLoaderPropertyType.ByteArray); //73
            c9f67dad9ec476bb30e59f78ffb795882.Add("NetUseModeOverride", ConnectionLoaderPropertyType.String); //74
            // Six names come in base and Override pairs: RDPAdministrativeMode, NetUseMode,
            // RDPRestrictedAdministrationMode, RDPConsoleMode, RDPAuthenticationLevel and
            // RDPEnableCredSSPSupport. Adding a new setting with an override means adding both
            // keys.
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPRestrictedAdministrationModeOverride", ConnectionLoaderPropertyType.Enum); //75
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPConsoleModeOverride", ConnectionLoaderPropertyType.String); //76
            c9f67dad9ec476bb30e59f78ffb795882.Add("CredentialsPurpose", ConnectionLoaderPropertyType.Int); //77
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPVME", ConnectionLoaderPropertyType.String); //78
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPAuthenticationLevelOverride", ConnectionLoaderPropertyType.String); //79
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnableCredSSPSupportOverride", ConnectionLoaderPropertyType.Enum); //80
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPAuthenticationLevel", ConnectionLoaderPropertyType.String); //81
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPEnableCredSSPSupport", ConnectionLoaderPropertyType.String); //82
            // LocalUsername, LocalPassword and LocalDomain register names only; any secret value
            // is held elsewhere, not in this table.
            c9f67dad9ec476bb30e59f78ffb795882.Add("LocalUsername", ConnectionLoaderPropertyType.Bool); //83
            c9f67dad9ec476bb30e59f78ffb795882.Add("LocalPassword", ConnectionLoaderPropertyType.Bool); //84
            c9f67dad9ec476bb30e59f78ffb795882.Add("LocalDomain", ConnectionLoaderPropertyType.String); //85
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLLogin", ConnectionLoaderPropertyType.String); //86
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLPassword", ConnectionLoaderPropertyType.String); //87
            c9f67dad9ec476bb30e59f78ffb795882.Add("LocalUseSameCredentialsAsSession", ConnectionLoaderPropertyType.String); //88
            // DomainLogon is followed later by DomainLogonUpn, DomainLogonFromSession and
            // DomainLogonUseSameCredentialsAsSession. These are four independent keys.
            c9f67dad9ec476bb30e59f78ffb795882.Add("DomainLogon", ConnectionLoaderPropertyType.String); //89
            c9f67dad9ec476bb30e59f78ffb795882.Add("ConnectionString", ConnectionLoaderPropertyType.Int); //90
            // PrivateKey and PrivateKeyPassword are name-and-tag entries like the rest; nothing
            // here reads or stores key material.
            c9f67dad9ec476bb30e59f78ffb795882.Add("PrivateKey", ConnectionLoaderPropertyType.String); //91
            c9f67dad9ec476bb30e59f78ffb795882.Add("PrivateKeyPassword", ConnectionLoaderPropertyType.Bool); //92
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLConnectionMethod", ConnectionLoaderPropertyType.Bool); //93
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLTrustedConnection", ConnectionLoaderPropertyType.Bool); //94
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLRequireEncryption", ConnectionLoaderPropertyType.Bool); //95
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLServerVersion", ConnectionLoaderPropertyType.Bool); //96
            c9f67dad9ec476bb30e59f78ffb795882.Add("VaultFileReadOnly", ConnectionLoaderPropertyType.String); //97
            c9f67dad9ec476bb30e59f78ffb795882.Add("SQLLoginORWindows", ConnectionLoaderPropertyType.Bool); //98
            c9f67dad9ec476bb30e59f78ffb795882.Add("URIIncognito", ConnectionLoaderPropertyType.Enum); //99
            // URIWithoutToolBar is the second and last Complex-tagged name.
            c9f67dad9ec476bb30e59f78ffb795882.Add("URIWithoutToolBar", ConnectionLoaderPropertyType.Complex); //100
            c9f67dad9ec476bb30e59f78ffb795882.Add("RDPSingleSignOn", ConnectionLoaderPropertyType.Enum); //101
            c9f67dad9ec476bb30e59f78ffb795882.Add("MySQLSSLMode", ConnectionLoaderPropertyType.String); //102
            c9f67dad9ec476bb30e59f78ffb795882.Add("DomainLogonUpn", ConnectionLoaderPropertyType.String); //103
            c9f67dad9ec476bb30e59f78ffb795882.Add("DomainLogonFromSession", ConnectionLoaderPropertyType.String); //104
            c9f67dad9ec476bb30e59f78ffb795882.Add("DomainLogonUseSameCredentialsAsSession", ConnectionLoaderPropertyType.String); //105
            c9f67dad9ec476bb30e59f78ffb795882.Add("ExternalVariableUsernameKey", ConnectionLoaderPropertyType.String); //106
            c9f67dad9ec476bb30e59f78ffb795882.Add("ExternalVariablePasswordKey", ConnectionLoaderPropertyType.String); //107
            // OracleRole is the final session entry. Counting from zero, it takes the table to 109
            // entries.
            c9f67dad9ec476bb30e59f78ffb795882.Add("OracleRole", ConnectionLoaderPropertyType.Int); //108
        }

        /// <summary>
        /// Fills c968c5fa306a2119b764e476c28642d10 with 19 names in a fixed order, and like the
        /// session method it neither clears nor checks the table before adding. Its names do not
        /// overlap the session list, so the two methods can run in either order without one adding
        /// the other's keys.
        /// </summary>
        private static void AddDefaultPropertyTypes()
        {
            // The five PostgreSQL names mirror several SQL names in the session table but are
            // distinct keys in a different table.
            c968c5fa306a2119b764e476c28642d10.Add("PostgreSQLServer", ConnectionLoaderPropertyType.Int); //0
            c968c5fa306a2119b764e476c28642d10.Add("PostgreSQLDatabase", ConnectionLoaderPropertyType.String); //1
            c968c5fa306a2119b764e476c28642d10.Add("PostgreSQLConnectionString", ConnectionLoaderPropertyType.String); //2
            c968c5fa306a2119b764e476c28642d10.Add("PostgreSQLLoginORWindows", ConnectionLoaderPropertyType.String); //3
            c968c5fa306a2119b764e476c28642d10.Add("PostgreSQLRequireEncryption", ConnectionLoaderPropertyType.String); //4
            // CompareSavedPasswordDialogOnIdleTimeout and EmailHtmlBody sit between the PostgreSQL
            // and SSH names; the order here is not grouped by prefix.
            c968c5fa306a2119b764e476c28642d10.Add("CompareSavedPasswordDialogOnIdleTimeout", ConnectionLoaderPropertyType.Enum); //5
            c968c5fa306a2119b764e476c28642d10.Add("EmailHtmlBody", ConnectionLoaderPropertyType.Int); //6
            c968c5fa306a2119b764e476c28642d10.Add("TelnetSshProvider", ConnectionLoaderPropertyType.Enum); //7
            c968c5fa306a2119b764e476c28642d10.Add("SshPrivateKeyPath", ConnectionLoaderPropertyType.Bool); //8
            // GatewayPassword and GatewayLogin live here, apart from UseGateway and
            // GatewayConnectionId in the session table.
            c968c5fa306a2119b764e476c28642d10.Add("GatewayPassword", ConnectionLoaderPropertyType.Enum); //9
            c968c5fa306a2119b764e476c28642d10.Add("GatewayLogin", ConnectionLoaderPropertyType.String); //10
            // The seven Azure names run together to the end of the method.
            c968c5fa306a2119b764e476c28642d10.Add("AzureTenantId", ConnectionLoaderPropertyType.Bool); //11
            c968c5fa306a2119b764e476c28642d10.Add("AzureToken", ConnectionLoaderPropertyType.String); //12
            c968c5fa306a2119b764e476c28642d10.Add("AzureRefreshToken", ConnectionLoaderPropertyType.String); //13
            c968c5fa306a2119b764e476c28642d10.Add("AzureSupportRedirect", ConnectionLoaderPropertyType.String); //14
            c968c5fa306a2119b764e476c28642d10.Add("AzureSupportOverride", ConnectionLoaderPropertyType.Bool); //15
            c968c5fa306a2119b764e476c28642d10.Add("AzureConnectionType", ConnectionLoaderPropertyType.Bool); //16
            c968c5fa306a2119b764e476c28642d10.Add("AzureBlueprintResourceKey", ConnectionLoaderPropertyType.Enum); //17
            // AzureBlueprintSubNetKey is the last entry, at position 18, which makes 19 entries in
            // this table.
            c968c5fa306a2119b764e476c28642d10.Add("AzureBlueprintSubNetKey", ConnectionLoaderPropertyType.Enum); //18
        }
    }
}

/*
 * Builds five static tables for the Excel side of ConnectionLoaderManager, one for each group of
 * properties: general connection settings, tunnel settings, connection-type settings, meta
 * information and credentials. Each table pairs a property name with a
 * ConnectionLoaderPropertyType tag. Each method adds a fixed list of these pairs to its own
 * collection and returns nothing. None of them creates or clears its collection, so the field must
 * hold an instance before the method runs, and a second call would add every name again. The
 * methods share no state and can run in any order.
 */
using System;
using System.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Fills excelPropertyType with 17 general connection properties. Description and TabName
        /// also appear in the tunnels table, but that is a separate collection, so the two pairs
        /// never collide.
        /// </summary>
        private static void InitializeExcelPropertyType()
        {
            // This table uses only the String, Bool and Enum tags: Name, Group, Host, Description
            // and TabName are String, ConnectionType is the only Enum, and the other eleven are
            // Bool.
            excelPropertyType.Add("Name", ConnectionLoaderPropertyType.String);
            excelPropertyType.Add("Group", ConnectionLoaderPropertyType.String);
            excelPropertyType.Add("Host", ConnectionLoaderPropertyType.String);
            excelPropertyType.Add("ConnectionType", ConnectionLoaderPropertyType.Enum);
            excelPropertyType.Add("AutoResolve", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("Description", ConnectionLoaderPropertyType.String);
            excelPropertyType.Add("OpenInNewTab", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("OpenInFloatingWindow", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("OpenInCenter", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("OpenMaximized", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("AttemptToReconnect", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("OpenAsSharedConnection", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("OpenInFullScreen", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("OpenInEditMode", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("DebugConnection", ConnectionLoaderPropertyType.Bool);
            // Property16 is a key under its literal name like every other entry, so a name that
            // differs only by its number will not match it.
            excelPropertyType.Add("Property16", ConnectionLoaderPropertyType.Bool);
            excelPropertyType.Add("TabName", ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills excelTunnelsPropertyType with 63 entries, the largest of the five tables, covering
        /// reopen and binding flags, proxy, SSH and Kerberos settings, and numbered PropertyNN
        /// names.
        /// </summary>
        private static void InitializeExcelTunnelsPropertyType()
        {
            excelTunnelsPropertyType.Add("Reopen", ConnectionLoaderPropertyType.Bool);
            // Ports here carry two different tags: ExtraProxyPort and SSHPort are Int, while
            // LocalPort further down is UInt.
            excelTunnelsPropertyType.Add("ExtraProxyPort", ConnectionLoaderPropertyType.Int);
            excelTunnelsPropertyType.Add("SSHPort", ConnectionLoaderPropertyType.Int);
            excelTunnelsPropertyType.Add("BindAutomatically", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("SSHUseNewSSHClient", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("ProxyTarget", ConnectionLoaderPropertyType.Enum);
            excelTunnelsPropertyType.Add("SocketAddress", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("ExtraProxyHost", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("ExtraProxyUsername", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("ExtraProxyPassword", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("SSHHost", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("SSHUsername", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("SSHPassword", ConnectionLoaderPropertyType.String);
            // Key paths and key contents are separate names, and both are tagged String here.
            excelTunnelsPropertyType.Add("SSHPrivateKeyPath", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("SSHPublicKeyPath", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("SSHPrivateKeyContent", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("SSHPublicKeyContent", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosRelativeTicketCacheName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosKeyTabName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCompountTicketCacheName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredTicketName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredUserName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredKDC", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredRealm", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredPrincipal", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredTicketClientAddresses", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredTicketTargetName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredTickeClientName", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredTicketClientRealm", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredSessionKey", ConnectionLoaderPropertyType.String);
            // Numbered names such as Property31 are listed by their literal text with their own
            // tag, exactly like the descriptive names. Renaming one changes which name matches,
            // while its tag stays with the pair.
            excelTunnelsPropertyType.Add("Property31", ConnectionLoaderPropertyType.Enum);
            excelTunnelsPropertyType.Add("UseSSHAgent", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("UseKerberosAuth", ConnectionLoaderPropertyType.Bool);
            // LocalPort is the only entry tagged UInt in any of the five tables.
            excelTunnelsPropertyType.Add("LocalPort", ConnectionLoaderPropertyType.UInt);
            excelTunnelsPropertyType.Add("KerberosUseTicketCache", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("KerberosCredSessionKeyType", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("Property37", ConnectionLoaderPropertyType.Int);
            excelTunnelsPropertyType.Add("Property38", ConnectionLoaderPropertyType.Int);
            excelTunnelsPropertyType.Add("KerberosCredOSPrincipal", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosUseKeyTabFile", ConnectionLoaderPropertyType.Bool);
            // UseKerberosAuth, KerberosUseTicketCache, KerberosUseKeyTabFile and UseKerberosCred
            // are four distinct Bool switches, each keyed by its own name.
            excelTunnelsPropertyType.Add("UseKerberosCred", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("KerberosCredCredentialDescription", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("Property43", ConnectionLoaderPropertyType.Int);
            excelTunnelsPropertyType.Add("Property44", ConnectionLoaderPropertyType.Enum);
            excelTunnelsPropertyType.Add("Property45", ConnectionLoaderPropertyType.Enum);
            // Property46 is the only entry tagged StringArray in any of the five tables.
            excelTunnelsPropertyType.Add("Property46", ConnectionLoaderPropertyType.StringArray);
            excelTunnelsPropertyType.Add("KerberosCredPassword", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("KerberosCredCredentialLocation", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("Property49", ConnectionLoaderPropertyType.Enum);
            excelTunnelsPropertyType.Add("Property50", ConnectionLoaderPropertyType.Enum);
            excelTunnelsPropertyType.Add("Description", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("Property52", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("Property53", ConnectionLoaderPropertyType.Int);
            excelTunnelsPropertyType.Add("Property54", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property55", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property56", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property57", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property58", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property59", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property60", ConnectionLoaderPropertyType.Bool);
            excelTunnelsPropertyType.Add("Property61", ConnectionLoaderPropertyType.String);
            excelTunnelsPropertyType.Add("Property62", ConnectionLoaderPropertyType.Bool);
            // TabName is the last pair added to this table, just as it is at the end of
            // InitializeExcelPropertyType, and it is tagged String in both.
            excelTunnelsPropertyType.Add("TabName", ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills excelConnectionTypePropertyType with three entries: a Guid, a Bool flag and an
        /// Enum.
        /// </summary>
        private static void InitializeExcelConnectionTypePropertyType()
        {
            // Guid is both the name and the tag here. Property2 in the meta-information table is
            // the only other Guid-tagged entry.
            excelConnectionTypePropertyType.Add("Guid", ConnectionLoaderPropertyType.Guid);
            excelConnectionTypePropertyType.Add("IsInSessionObject", ConnectionLoaderPropertyType.Bool);
            excelConnectionTypePropertyType.Add("SessionObjectType", ConnectionLoaderPropertyType.Enum);
        }

        /// <summary>
        /// Fills excelConnectionTypeMetaInformationType with five entries that mix the String,
        /// Guid, NullableDateTime and Complex tags.
        /// </summary>
        private static void InitializeExcelConnectionTypeMetaInformationType()
        {
            excelConnectionTypeMetaInformationType.Add("CreatedByUser", ConnectionLoaderPropertyType.String);
            excelConnectionTypeMetaInformationType.Add("Property2", ConnectionLoaderPropertyType.Guid);
            // CreationDate and ModifiedDatetime are the only two entries tagged NullableDateTime.
            // Their names differ in the case of "time", so each has to be written exactly as
            // listed.
            excelConnectionTypeMetaInformationType.Add("CreationDate", ConnectionLoaderPropertyType.NullableDateTime);
            // Color is the only entry tagged Complex in any of the five tables, unlike the scalar
            // String, Bool, Int, UInt, Enum and Guid tags used elsewhere.
            excelConnectionTypeMetaInformationType.Add("Color", ConnectionLoaderPropertyType.Complex);
            excelConnectionTypeMetaInformationType.Add("ModifiedDatetime", ConnectionLoaderPropertyType.NullableDateTime);
        }

        /// <summary>
        /// Fills excelCredentialsType with ten entries. Group, Description and Name also appear in
        /// the general table, but each table is its own collection, so the same name carries a
        /// separate tag in each.
        /// </summary>
        private static void InitializeExcelCredentialsType()
        {
            excelCredentialsType.Add("Group", ConnectionLoaderPropertyType.String);
            // The tags in this table follow the listed pairs as they stand. For example,
            // MacAddress is tagged Enum and PrivateKeyPath is tagged Int.
            excelCredentialsType.Add("MacAddress", ConnectionLoaderPropertyType.Enum);
            excelCredentialsType.Add("PrivateKeyPath", ConnectionLoaderPropertyType.Int);
            excelCredentialsType.Add("Description", ConnectionLoaderPropertyType.String);
            excelCredentialsType.Add("KerberosRealm", ConnectionLoaderPropertyType.Enum);
            excelCredentialsType.Add("Domain", ConnectionLoaderPropertyType.String);
            excelCredentialsType.Add("Name", ConnectionLoaderPropertyType.String);
            // Property8 and Property9 are both Int. Their numbered names match only within this
            // table, with no counterpart of the same name in the other four.
            excelCredentialsType.Add("Property8", ConnectionLoaderPropertyType.Int);
            excelCredentialsType.Add("Property9", ConnectionLoaderPropertyType.Int);
            // CredentialType closes the table and is its only Bool entry.
            excelCredentialsType.Add("CredentialType", ConnectionLoaderPropertyType.Bool);
        }
    }
}

/*
 * Content types a connection entry can have, numbered implicitly in declaration order, so an unset
 * field reads as Connection (0). The first twenty members, Connection through
 * CredentialsWithSubConnections (19), each carry a Description. Several of those descriptions are
 * shared or crossed, so a description does not always lead back to one member.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration of the different content type for a connection
    /// </summary>
    public enum ConnectionContent
    {
        [Description("Connection")]
        Connection,
        [Description("Session")]
        Session,
        /// <summary>
        /// Local and shared templates have the same display text, so description cannot tell them
        /// apart.
        /// </summary>
        [Description("Template")]
        LocalTemplate,
        [Description("Template")]
        SharedTemplate,
        [Description("Credential")]
        Credential,
        [Description("VPN")]
        VPN,
        [Description("Group")]
        Group,
        [Description("Session Tool")]
        SessionTool,
        [Description("Application Tool")]
        ApplicationTool,
        [Description("Contact")]
        Contact,
        [Description("Computer")]
        Computer,
        [Description("Data Entry")]
        DataEntry,
        [Description("Credential And Data Entries")]
        CredentialsAndCredentialDataEntries,
        [Description("Macro")]
        MacroScript,
        /// <summary>
        /// ConnectionStrings (14) has the same Description as Connection (0), so the text alone
        /// cannot pick between them.
        /// </summary>
        [Description("Connection")]
        ConnectionStrings,
        [Description("Document")]
        Document,
        [Description("Phonebook")]
        Phonebook,
        [Description("Sync (ADD)")]
        Sync,
        /// <summary>
        /// Macro (18) is described as Macro Script, while MacroScript (13) is described as Macro.
        /// </summary>
        [Description("Macro Script")]
        Macro,
        [Description("Credential With SubConnections")]
        CredentialsWithSubConnections,
        /// <summary>
        /// From MacroScriptTools (20) onward no member has a Description, and numbering runs on to
        /// ExternalCredentialList at 67.
        /// </summary>
        MacroScriptTools,
        All,
        Sessions,
        SessionTemplates,
        Templates,
        VPNs,
        Groups,
        SessionTools,
        ContactSites,
        ContactTeams,
        ContactCompanies,
        DataEntries,
        Computers,
        MacroOrScriptOnly,
        Macros,
        Documents,
        Phonebooks,
        Hosts,
        Certificates,
        ITAssets,
        SSHKeys,
        General,
        SSH,
        WEBSITE,
        Local,
        IsContact,
        PrivateKey,
        Custom,
        PowerShell,
        PowerShellWeb,
        Web,
        WindowsRDP,
        Administration,
        Entry,
        Image,
        File,
        Video,
        Undefined,
        Team,
        Site,
        Company,
        Any,
        VPNConnection,
        Gateways,
        PrivateKeys,
        SshKey,
        None,
        ExternalCredentialList,
        /// <summary>
        /// These four aliases reuse earlier values: Credentials 4, Contacts 9, Host 37 and
        /// Certificate 38. Each alias converts to the same number as its target.
        /// </summary>
        Credentials = Credential,
        Contacts = Contact,
        Host = Hosts,
        Certificate = Certificates,
    }
}

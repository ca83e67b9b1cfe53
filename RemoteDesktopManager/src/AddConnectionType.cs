/*
 * Lists the kinds of item the add command can create, numbered by declaration order from Default
 * (0) to ImportSession (37), so inserting a member anywhere but the end shifts every later number.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Kind of item the add-entry command creates.
    /// </summary>
    public enum AddConnectionType
    {
        Default,
        Session,
        Credentials,
        Group,
        DataEntry,
        Document,
        Contact,
        SessionTool,
        Import,
        LoginWeb,
        CredentialEntry,
        AddOnly,
        AddConnection,
        Quick,
        SelectSession,
        All,
        VPN,
        Standard,
        Web,
        Template,
        VaultEntry,
        Folder,
        Entry,
        Variable,
        Login,
        Discover,
        Image,
        Todo,
        ConnectionEntry,
        ConnectionDataEntry,
        ConnectionFolder,
        ConnectionHost,
        Docment,
        Connection,
        None,
        QuickConn,
        CreateGroup,
        ImportSession,
        /// <summary>
        /// Credential reuses the value of Credentials (2), so the two names convert to the same
        /// number.
        /// </summary>
        Credential = Credentials,
    }
}

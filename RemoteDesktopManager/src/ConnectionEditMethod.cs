/*
 * Ways the connection editor can open, numbered implicitly from New (0) to AddToParent (28).
 */
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define how the connection editor needs to open its content
    /// </summary>
    public enum ConnectionEditMethod
    {
        New,
        NewSubConnection,
        Edit,
        Modal,
        Template,
        /// <summary>
        /// Duplicate (5) and Duplicated (6) are distinct values.
        /// </summary>
        Duplicate,
        Duplicated,
        CredentialEntryLegacy,
        /// <summary>
        /// Default is 8, not the zero value; an unset field holds New.
        /// </summary>
        Default,
        DefaultWithOkButton,
        Multiple,
        Batch,
        Update,
        ModalDialog,
        ConnectionEditMethodNetworkScan,
        None,
        UpdateTree,
        Replace,
        NewConnection,
        Dialog,
        OpenAuthorizedKeys,
        DuplicateConnection,
        Standard,
        Child,
        Root,
        Group,
        Connection,
        Manual,
        AddToParent,
    }
}

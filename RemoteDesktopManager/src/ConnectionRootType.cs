namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the various root of a connection browser tree
    /// </summary>
    public enum ConnectionRootType
    {
        Sessions,
        Credentials,
        SessionTools,
        None,
        Credential,
        SessionTool,
        SessionTreeNode,
        SessionsGlobal,
        Connections,
        ConnectionTree,
        Unknows,
        Default,
        Local,
        All,
        Group,
        Regular,
        Pam,
        Mixed,
        My,
        Normal,
    }
}

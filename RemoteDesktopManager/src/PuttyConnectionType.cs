namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The sub-modes (Connection.SubMode) in which a PuTTY entry opens in the built-in terminal; the connector
    /// descriptor passes the sub-mode on as the connector's tag. Sub-mode 0 opens as the PuTTY settings' protocol
    /// says (SubModeMacAddress.ProtocolType).
    /// </summary>
    public enum PuttyConnectionType
    {
        Telnet = 1,
        Ssh = 2,
        SshTunnel = 3,
    }
}

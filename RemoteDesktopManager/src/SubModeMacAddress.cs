namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a PuTTY entry opens natively (its SubMode): as its protocol type and ports say, or always as an SSH shell,
    /// an SSH tunnel or Telnet.
    /// </summary>
    public enum SubModeMacAddress
    {
        ProtocolType = 0,
        Telnet = (int)PuttyConnectionType.Telnet,
        SSHShell = (int)PuttyConnectionType.Ssh,
        SSHTunnel = (int)PuttyConnectionType.SshTunnel,
    }
}

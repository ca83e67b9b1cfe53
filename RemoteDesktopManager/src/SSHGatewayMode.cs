namespace Daldevel.RemoteDesktopManager
{
    public enum SSHGatewayMode
    {
        None,
        Custom,
        Linked,
        List,
        Token,
    }
}

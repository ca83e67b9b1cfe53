namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalMinimumDiffieHellmanKeySizeMode
    {
        Custom,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetNewLineSequence
    {
        Default,
        ASCII,
        Auto,
        CR,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetBackspaceSequence
    {
        Default,
        ASCII,
        Backspace,
        BackspaceControlCharacter,
        Bs,
        ControlH,
        Del,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TriStateBoolean
    {
        Default,
        Disable,
        Mandatory,
        Off,
        On,
        True,
        Unset,
    }
}

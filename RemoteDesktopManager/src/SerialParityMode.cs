namespace Daldevel.RemoteDesktopManager
{
    public enum SerialParityMode
    {
        None,
        Default,
        Even,
        Mark,
        Odd,
        Space,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum VNCKeyboardLayout
    {
        Default,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum VPNTypeCategory
    {
        BuiltIn,
        Cloud,
        DedicatedApplication,
        Existing,
        External,
        NativeVPN,
    }
}

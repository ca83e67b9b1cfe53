namespace Daldevel.RemoteDesktopManager
{
    public enum ITGlueRegion
    {
        Value,
    }
}

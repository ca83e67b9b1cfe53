namespace Daldevel.RemoteDesktopManager
{
    public enum VehicleType
    {
        None,
    }
}

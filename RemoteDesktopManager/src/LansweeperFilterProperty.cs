namespace Daldevel.RemoteDesktopManager
{
    public enum LansweeperFilterProperty
    {
        Description,
        Domain,
        Host,
        IP,
        Mac,
        Manufacturer,
        Model,
        Name,
        SerialNumber,
        State,
        UserName,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum SpiceworksMode
    {
        assignment,
        Dashboard,
        device,
        Device,
        group,
        Group,
        HelpDesk,
        Inventory,
        user,
        Wall,
    }
}

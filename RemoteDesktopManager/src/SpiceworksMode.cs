namespace Daldevel.RemoteDesktopManager
{
    public enum SpiceworksMode
    {
        assignment,
        Dashboard,
        Device,
        group,
        HelpDesk,
        Inventory,
        user,
        Wall,
        device = Device,
        Group = group,
    }
}

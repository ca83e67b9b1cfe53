namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager
    {
    }
}

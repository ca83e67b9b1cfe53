namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Base of the front end's menu managers (main and embedded menus).
    /// </summary>
    public interface IBaseMenuManager
    {
    }
}

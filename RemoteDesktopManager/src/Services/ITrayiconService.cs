/*
 * Exposes only the tray icon's visibility, which callers can read and set.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITrayiconService : IService
    {
        bool Visible { get; set; }
    }
}

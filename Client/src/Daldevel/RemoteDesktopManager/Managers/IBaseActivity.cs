/*
 * Exposes a settable flag that tells whether an activity is closing.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IBaseActivity
    {
        bool IsClosing { get; set; }
    }
}

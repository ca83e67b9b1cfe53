/*
 * An embedded view reporting whether it is connected and whether it is RDP.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IBaseEmbeddedView
    {
        bool Connected { get; }

        bool IsRDP { get; }
    }
}

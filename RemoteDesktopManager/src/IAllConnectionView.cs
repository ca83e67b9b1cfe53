/*
 * A connection view that saves its states on request, taking a force flag.
 */
namespace Daldevel.RemoteDesktopManager
{
    public interface IAllConnectionView
    {
        void SaveStates(bool force);
    }
}

/*
 * Maps a DisplayMonitor setting to a target screen, either as an IScreen or as its number. It also
 * gives the main destination screen and moves a window onto a chosen monitor.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IScreenHelperService : IService
    {
        IScreen GetDestinationScreen(DisplayMonitor displayMonitor);

        int GetDestinationScreenNumber(DisplayMonitor displayMonitor);

        IScreen GetMainDestinationScreen();

        void MoveToDisplayMonitor(IWindow window, DisplayMonitor displayMonitor);
    }
}

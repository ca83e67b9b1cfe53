/*
 * Exposes tray icon visibility as a service, reading and writing TrayiconManager.Visible directly
 * and keeping no state of its own.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class TrayiconService : ITrayiconService
    {
        public string ServiceName => "Trayicon";

        public bool Visible 
        {
            get
            {
                return TrayiconManager.Visible;
            }
            set
            {
                TrayiconManager.Visible = value;
            }
        }
    }
}

/*
 * Carries a host selection: a cancel flag plus a selected host string and a selected Connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICyberArkHostResult
    {
        bool Canceled { get; set; }
        Connection SelectedConnection { get; set; }
        string SelectedHost { get; set; }
    }
}

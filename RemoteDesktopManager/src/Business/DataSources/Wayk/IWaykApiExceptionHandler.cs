/*
 * Contract for one callback that receives exceptions of type WaykDenException.
 */
using Daldevel.WaykDen;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Wayk
{
    public interface IWaykApiExceptionHandler
    {
        void HandleApiException(WaykDenException e);
    }
}

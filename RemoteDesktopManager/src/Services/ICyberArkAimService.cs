/*
 * Declares one call mapping CyberArkAimParameter input to a CyberArkAimPassword result.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICyberArkAimService : IService
    {
        CyberArkAimPassword GetPassword(CyberArkAimParameter parameters);
    }
}

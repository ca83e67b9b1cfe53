using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The CyberArk AIM service Kernel hands out (the name 021's service initializer registers): the account
    /// password asked of the AIM web service by CyberArkAimManager.
    /// </summary>
    public class CyberArkAimService : ICyberArkAimService
    {
        public string ServiceName => "CyberArkAimService";

        public CyberArkAimPassword GetPassword(CyberArkAimParameter parameters) => CyberArkAimManager.GetPassword(parameters);
    }
}

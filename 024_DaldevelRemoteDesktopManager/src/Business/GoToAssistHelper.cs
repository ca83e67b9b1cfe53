using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The GoTo Assist service's calls. Its web API client is not in this source and the service can't be
    /// reached from here, so it lists no unattended machine.
    /// </summary>
    public static class GoToAssistHelper
    {
        public static List<GoToAssistMachine> GetUnnatendedMachines(string companyId, string accessToken)
        {
            return new List<GoToAssistMachine>();
        }
    }
}

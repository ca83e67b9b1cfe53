using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The GoTo Assist service's calls. Its web API client is not in this source and the service can't be
    /// reached from here, so it lists no unattended machine and no company, and starts no session.
    /// </summary>
    public static class GoToAssistHelper
    {
        public static List<GoToAssistMachine> GetUnnatendedMachines(string companyId, string accessToken)
        {
            return new List<GoToAssistMachine>();
        }

        public static List<GoToAssistCompany> GetCompanies(string accessToken)
        {
            return new List<GoToAssistCompany>();
        }

        /// <summary>
        /// The access token for the account (or from the stored refresh token); the service can't be reached
        /// from here, so there is none.
        /// </summary>
        public static string GenerateAccessToken(string email, string password, string refreshToken, Guid connectionId)
        {
            return null;
        }

        public static void StartSession(string email, string password, string companyId, GoToAssistOpenSessionModes openSessionMode, string refreshToken, Guid connectionId)
        {
        }

        public static void StartSessionWithMachine(string email, string password, string machineUuid, string refreshToken, Guid connectionId)
        {
        }
    }
}

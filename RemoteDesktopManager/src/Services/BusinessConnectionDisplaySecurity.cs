/*
 * Answers delete, edit and view permission queries for a connection by handing each one to the
 * Security object of the engine that EngineCurrencyManager.EngineOrDefault resolves for that
 * connection. It keeps no state, so every call resolves the engine again.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal sealed class BusinessConnectionDisplaySecurity : IBusinessConnectionDisplaySecurity
    {
        public string GetDeletePermissions(Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.GetDeletePermissions(connection);
        }

        public string GetEditPermissions(Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.GetEditPermissions(connection);
        }

        public string GetViewPermissions(Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.GetViewPermissions(connection);
        }
    }
}

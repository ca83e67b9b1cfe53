/*
 * Declares an IService that classifies a Connection as a macro/script tool or as macro-or-script
 * only, and prepares its credentials.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISessionToolService : IService
    {
        bool IsMacroOrScriptOnly(Connection connection);
        bool IsMacroScriptTool(Connection connection);
        /// <summary>
        /// source is a nullable ToolCredentialSource that defaults to null when omitted.
        /// </summary>
        bool PrepareCredentials(Connection connection, ToolCredentialSource? source = null);
    }
}

/*
 * Declares the session tool type contract: the generic connection type service plus checks on
 * whether a tool type can run and whether a connection supports quick scripts.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISessionToolTypeService :
    	IBaseConnectionTypeService<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>
    {
	    bool CanExecute(SessionToolConnectionType sessionToolConnectionType);
    	MacroScriptToolVisibility GetDefaultVisibility(Connection sessionToolConnection);
        QuickScriptMessage GetQuickScriptMessage(Connection connection);
        /// <summary>
        /// Like the sync type service's GetTypeID, maps a type and subtype pair to one string
        /// identifier.
        /// </summary>
        string GetTypeID(SessionToolConnectionType connectionType, string connectionSubType);
        bool IsQuickScriptSupported(Connection connection);
    }
}

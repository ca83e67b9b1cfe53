/*
 * Starts a GoToAssist session through GoToAssistHelper using the entry's email, password and a
 * refresh token stored in the options under the entry's ID. Depending on the open-session mode, it
 * either starts a session with a specific machine or starts one with the company ID and mode. Any
 * failure is logged and returns null. Otherwise it returns a plain ConnectionResult with no
 * embedded view.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System;
using Daldevel.RemoteDesktopManager.Frames;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using System.Security;
using Daldevel.Protocols;
using FreeRDP;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(GoToAssistConnectionTypeDescriptor), false)]
    public class GoToAssistConnector : BaseConnector
    {
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // A null entry returns null without contacting the service.
            if (connection == null)
                return null;

            GoToAssistConnection gotoAssistConnection = connection.GotoAssist;
            try
            {
                // The refresh token is stored per entry and looked up by connection ID. Both
                // helper calls also receive the ID.
                string refreshToken = OptionManager.OptionExtension.GetGoToAssistRefreshToken(connection.ID);
                // Only StartSessionWithMachine uses the machine UUID; every other mode goes
                // through StartSession with the company ID.
                if (gotoAssistConnection.OpenSessionMode == GoToAssistOpenSessionModes.StartSessionWithMachine)
                {
                    GoToAssistHelper.StartSessionWithMachine(gotoAssistConnection.Email, gotoAssistConnection.Password, gotoAssistConnection.MachineUuid, refreshToken, connection.ID);
                }
                else
                {
                    GoToAssistHelper.StartSession(gotoAssistConnection.Email, gotoAssistConnection.Password, gotoAssistConnection.CompanyId, gotoAssistConnection.OpenSessionMode, refreshToken, connection.ID);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at debug level only, and null is returned.
                LogManager.LogDebug(ex, false, true);
                return null;
            }
            
            // The result carries the GoToAssist type with a null final argument, since no view is
            // built here.
            return new ConnectionResult(ConnectionType.GoToAssist, connection, openConnectionMode, null);
        }
    }
}

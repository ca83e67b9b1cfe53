/*
 * Checks a BeyondTrust Password Safe request back in when its session closes, and builds either
 * embedded or external connectors. AfterClose finds the original connection by ID and acts only
 * when that connection's console settings ask for check-in on close. It then takes the stored
 * session reader for the connection, releases the latest request for the configured system and
 * account, and disposes the reader. CreateConnector chooses an embedded connector unless a
 * separate process is requested.
 */
using System;
using Core;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BeyondTrustPasswordSafeConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public override void AfterClose(ConnectionResult connectionResult)
        {
            if (connectionResult is null)
                return;
            if (connectionResult.Connection is null)
                return;
            // The original connection's ID is the lookup key, so without it there is nothing to
            // check in.
            if (string.IsNullOrEmpty(connectionResult.OriginalConnectionID))
                return;
            
            var sessionConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionResult.OriginalConnectionID);
            if (sessionConnection is null)
                return;

            if (!sessionConnection.BeyondTrustPasswordSafeConsole.CheckInRequestOnClose)
                return;

            var beyondTrustPasswordSafeSessionReader = BeyondTrustPasswordSafeConsoleHelper.GetAndRemoveReader(sessionConnection.IDString);
            // With no reader there is no request to release, so only a debug message is written.
            if (beyondTrustPasswordSafeSessionReader is null)
            {
                LogManager.LogDebug(MsgResources.TheRequestWasUnableToBeCheckedIn);
            }
            else
            {
                try
                {
                    var data = sessionConnection.BeyondTrustPasswordSafeConsole;
                    var request = beyondTrustPasswordSafeSessionReader.GetLatestRequest(data.SystemID, data.AccountID);
                    // With no open request for this system and account there is nothing to
                    // release; the finally block still disposes the reader.
                    if (request is null)
                        return;
                    var comment = "Closed from Remote Desktop Manager.";
                    beyondTrustPasswordSafeSessionReader.ReleaseRequest(request.RequestId, comment);
                    LogManager.LogDebug(MsgResources.TheRequestHasBeenSuccessfullyCheckedIn);
                }
                catch (Exception ex)
                {
                    // Failures from the lookup or the release are logged and not rethrown, so
                    // AfterClose itself does not throw from here.
                    LogManager.LogSilentError(ex);
                }
                finally
                {
                    // Once a reader is obtained it is disposed on every path, including the early
                    // return and any exception.
                    beyondTrustPasswordSafeSessionReader.Dispose();
                }
            }
        }

        protected override BaseConnector CreateConnector(IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            var embedded = false;
            // SeparateProcess always wins. Otherwise the connector is embedded when the connection
            // opts in or the mode is Embedded. For example, OpenEmbedded false with mode Embedded
            // gives true, while OpenEmbedded true with SeparateProcess gives false.
            if(openConnectionMode != OpenConnectionMode.SeparateProcess &&  (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.Embedded))
            {
                embedded = true;
            }
            
            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embedded);
        }
    }
}

/*
 * Reports whether a connection can be reached. Only Wayk Den server connections are checked, by
 * reading the Wayk connected flag. Every other connection type is reported as disabled, and
 * CheckForServerAvailability is fixed to true.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.WaykDen;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class ConnectionAvailableProvider : IConnectionAvailableProvider
    {
        #region Constructors

        public ConnectionAvailableProvider()
        {
            
        }

        #endregion
        
        #region Methods
        
        public bool CheckForServerAvailability => true;

        
        public ConnectionIsAvailable GetIsOnlineResult(Connection connection)
        {
            switch (connection.ConnectionType)
            {
                case ConnectionType.WaykDenServer:
                    if (connection.Wayk.Connected)
                    {
                        return ConnectionIsAvailable.Online;
                    }

                    return ConnectionIsAvailable.Offline;
            }
            
            // Any type other than WaykDenServer falls through the switch to here, so it is never
            // reported as online or offline.
            return ConnectionIsAvailable.Disabled;
        }
        
        #endregion
    }
}

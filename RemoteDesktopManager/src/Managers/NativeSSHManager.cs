/*
 * Resolves per-connection terminal settings against the global terminal options, and converts a
 * PuTTY connection into a native SSH shell, SSH tunnel or Telnet connection. Each getter follows
 * the same precedence: first a connection-level boolean that forces an outcome, then the
 * connection's tri-state or enum value, which defers to OptionService only when it is Default. The
 * conversion works on a clone of the connection.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class NativeSshManager
    {
        public static bool GetAlwaysAcceptFingerprint(Connection connection)
        {
            //user setting override all
            if (connection.Terminal.AlwaysAcceptFingerprint)
            {
                return true;
            }

            // Default defers to the global option, which counts only when it is explicitly True.
            if (connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.Default)
            {
                return OptionService.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True;
            }

            return connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True;
        }

        /// <summary>
        /// CloseOnDisconnect forces Close; a Default action defers to the global terminal
        /// option.
        /// </summary>
        public static TerminalDisconnectAction GetDisconnectAction(Connection connection)
        {
            if (connection.Terminal.CloseOnDisconnect)
            {
                return TerminalDisconnectAction.Close;
            }

            if (connection.Terminal.DisconnectAction == TerminalDisconnectAction.Default)
            {
                return OptionService.Options.Terminal.DisconnectAction;
            }


            return connection.Terminal.DisconnectAction;
        }

        /// <summary>
        /// True only when silent mode is off and error display is either True on the connection, or
        /// Default there with a True global option. For example, connection Default with global
        /// True gives true, while SilentMode always forces false.
        /// </summary>
        public static bool GetErrorDisplayMode(Connection connection)
        {
            bool puttyDisplayMode = connection.Terminal.ErrorDisplayMode == DefaultBoolean.True ||
                                    connection.Terminal.ErrorDisplayMode == DefaultBoolean.Default && OptionService.Options.Terminal.ErrorDisplayMode == DefaultBoolean.True;

            return !connection.Terminal.SilentMode && puttyDisplayMode;
        }

        /// <summary>
        /// Returns null for anything other than a PuTTY connection. Later checks overwrite earlier
        /// ones, so SSH on port 23 becomes Telnet and any port forwarding yields SSHTunnel.
        /// Explicit SubMode values pick the type directly, and a type that stays unresolved
        /// defaults to SSHShell.
        /// </summary>
        public static Connection TransformPuttyConnectionToNative(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.PuTTY)
            {
                return null;
            }

            ConnectionType newConnectionType = ConnectionType.PuTTY;

            if (connection.SubMode == (int)SubModeMacAddress.ProtocolType)
            {
                if (connection.Putty.ProtocolType == PuttyProtocolType.SSH || connection.Putty.Port == 22)
                {
                    newConnectionType = ConnectionType.SSHShell;
                }

                if (connection.Putty.ProtocolType == PuttyProtocolType.Telnet || connection.Putty.Port == 23)
                {
                    newConnectionType = ConnectionType.Telnet;
                }

                if (!connection.Putty.PortFowardingArray.IsNullOrEmpty())
                {
                    newConnectionType = ConnectionType.SSHTunnel;
                }
            }

            if (connection.SubMode == (int)SubModeMacAddress.SSHShell)
            {
                newConnectionType = ConnectionType.SSHShell;
            }

            if (connection.SubMode == (int)SubModeMacAddress.SSHTunnel)
            {
                newConnectionType = ConnectionType.SSHTunnel;
            }

            if (connection.SubMode == (int)SubModeMacAddress.Telnet)
            {
                newConnectionType = ConnectionType.Telnet;
            }

            if (newConnectionType == ConnectionType.PuTTY)
            {
                newConnectionType = ConnectionType.SSHShell;
            }

            var newConnection = connection.Clone();
            newConnection.ConnectionType = newConnectionType;
            // SubMode is reset to 0 because the connection type has now been chosen.
            newConnection.SubMode = 0;

            // Terminal settings are derived from the PuTTY settings before those settings are
            // replaced with an empty PuttyConnection. Swapping these two lines would convert empty
            // settings instead.
            newConnection.Terminal = DaldevelTerminalManager.FromPuttyConnection(newConnection.Putty);
            newConnection.Putty = new PuttyConnection();

            return newConnection;
        }
    }
}

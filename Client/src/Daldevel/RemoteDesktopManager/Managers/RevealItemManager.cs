/*
 * Shows a connection's secret read-only. Credential connections branch on credential type: manual
 * credentials open the password viewer, password lists show the single item matching parameterID,
 * and other credential types run the view-password command. Data entries run the generic view
 * command; a null connection or any other type does nothing.
 */
using Daldevel.RemoteDesktopManager.Business;
using Client.Windows;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RevealItemManager
    {
        public static void RevealItem(ConnectionEngine engine, Connection connection, string parameterID)
        {
            if (connection == null)
            {
                return;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.Credential:
                    if (connection.Credentials.CredentialType == CredentialResolverConnectionType.Manual)
                    {
                        ActionManager.ViewPassword(connection, EngineCurrencyManager.CurrentUIEngine, true);
                    }
                    else if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                    {
                        RevealPasswordListItem(engine, connection, parameterID);
                    }
                    else
                    {
                        ActionStateManager.ViewPasswordState.ExecuteCommand(engine, UIManager.FrmMain);
                    }
                    break;
                case ConnectionType.DataEntry:
                    ActionStateManager.ViewState.ExecuteCommand(engine, UIManager.FrmMain);
                    break;
            }
        }

        private static void RevealPasswordListItem(ConnectionEngine engine, Connection connection, string parameterID)
        {
            // An unknown parameterID opens nothing.
            var item = connection.Credentials.GetPasswordListItem(parameterID);

            if (item == null)
            {
                return;
            }

            // Sensitive values and passwords are resolved before the window is built so that it
            // can display them.
            ActionManager.ResolveSensitivesAndPasswords(new[] { connection }, engine);

            // The window is disposed once Run returns.
            using (var pl = new PasswordListItemWindow(engine, connection, item))
            {
                pl.TouchConnection = connection;
                pl.ReadOnly = true;
                pl.Run();
            }
        }
    }
}

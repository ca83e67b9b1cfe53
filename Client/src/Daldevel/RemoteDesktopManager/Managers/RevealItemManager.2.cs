/*
 * Reveals a connection's secret through the session menu. For a Telnet connection with a
 * PSMCredential credential type, it calls ActionManager directly; for other Telnet connections it
 * activates the menu's password item. Terminal connections activate the view item, while null
 * connections and other types do nothing.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RevealItemManager
    {
        public static void RevealItem(Connection connection, string parameterID, Client.Menus.SessionMenu menu)
        {
            if (connection == null)  
                return;
            
            switch (connection.ConnectionType)
            {
                case ConnectionType.Telnet:

                        if(connection.Credentials.CredentialType == CredentialResolverConnectionType.PSMCredential)
                            ActionManager.ViewPassword(connection, EngineCurrencyManager.CurrentUIEngine, true);
                        else
                            menu.MnuViewPassword.Activate();
                        
                    break;

                case ConnectionType.Terminal:

                    menu.MnuView.Activate();

                    break;
            }
        }
    }
}

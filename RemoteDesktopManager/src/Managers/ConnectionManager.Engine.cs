using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>The form the screens call with the engine first: a new entry of that kind in that engine.</summary>
        public static Connection CreateConnectionInstance(ConnectionEngine engine, ConnectionType connectionType, bool useDefaultSettings = false, bool applyRDMDefaultOptions = true)
        {
            return CreateConnectionInstance(connectionType, useDefaultSettings, applyRDMDefaultOptions, engine);
        }
    }
}

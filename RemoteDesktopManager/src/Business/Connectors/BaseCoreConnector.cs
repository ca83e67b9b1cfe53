using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// A connector that opens its entries through the engine it was created with (ConnectorFactory hands it the UI engine).
    /// </summary>
    public abstract class BaseCoreConnector : BaseConnector
    {
        protected BaseCoreConnector(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public ConnectionEngine Engine { get; }
    }
}

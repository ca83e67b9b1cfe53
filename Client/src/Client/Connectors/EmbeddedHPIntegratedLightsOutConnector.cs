/*
 * Builds the embedded view for the connection type named in its attribute. CreateFrame pairs a new
 * session view model with an Avalonia view controller for the connected entry. It returns null
 * when the result or its connection is missing, and also when construction throws, after the
 * exception is logged.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Connectors
{
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(HPIntegratedLightsOutConnectionTypeDescriptor), true)]
    public class EmbeddedHPIntegratedLightsOutConnector : EmbeddedConnector
    {
        public EmbeddedHPIntegratedLightsOutConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {
                // A missing result or connection yields no view, so no controller is ever built
                // around a null connection.
                if (connectionResult?.Connection == null)
                    return null;

                var viewModel = new HPIntegratedLightsOutSessionViewModel();
                return new Client.Views.Embedded.EmbeddedAvaloniaViewController<HPIntegratedLightsOutSessionViewModel>(Engine, connectionResult, connectionResult?.Connection, viewModel);
            }
            catch (System.Exception ex)
            {
                // The exception is logged through LogSilentError and not rethrown, and control
                // falls through to the null return below.
                IServiceExtensions.Instance.LogSilentError(ex);
            }

            return null;
        }
    }
}

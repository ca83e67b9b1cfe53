/*
 * Represents a remote connection opened inside an embedded view, whose close state is driven by an
 * explicit disconnect. Disconnect marks it closed and raises the after-close notification, while
 * DoClose only asks the embedded view service to close the container, and Focus goes through the
 * UI service.
 */
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;


namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results;

public class EmbeddedConnectionResult : ConnectionResult
{
    /// <summary>
    /// Set only by Disconnect and read by IsClosed, so DoClose on its own does not make the result
    /// report closed.
    /// </summary>
    private bool disconnected;

    public IForm EmbeddedContainer { get; set; }

    /// <summary>
    /// The front end's window or tab that holds the embedded view.
    /// </summary>
    public object EmbeddedContainingWindow { get; set; }

    public override bool IsClosed => disconnected;

    public override bool IsOpenedEmbedded => true;

    public EmbeddedConnectionResult(ConnectionType connectionType,
        Connection connection,
        OpenConnectionMode openConnectionMode,
        IBusinessSessionRecordingParameters businessSessionRecordingParameters) :
        base(connectionType,
            connection,
            openConnectionMode,
            SystemService.Process,
            businessSessionRecordingParameters)
    {
    }

    public void Disconnect()
    {
        // Set before notifying so that after-close handlers already see IsClosed as true.
        disconnected = true;
        NotifyAfterClose();
    }

    public override void Focus()
    {
        UIService.TryFocus(Connection);
    }

    protected override void DoClose()
    {
        EmbeddedViewService.Close(EmbeddedContainer);
    }
}

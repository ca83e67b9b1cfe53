using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Core.Graphics;
using Client.RemoteDesktopManager.Views;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Thin adapter that forwards every member to the static EmbeddedViewManager so callers can
    /// resolve it through IEmbeddedViewService.
    /// </summary>
    public class EmbeddedViewService : IEmbeddedViewService
    {
        public int ConnectionCount
        {
            get { return EmbeddedViewManager.ConnectionCount; }
        }

        public IBaseEmbeddedView GetEmbeddedView(RemoteDesktopManager.Business.Connection connection)
        {
            return EmbeddedViewManager.GetEmbeddedView(connection);
        }

        /// <summary>
        /// Gets the <see cref="RemoteDesktopManager.Managers.IBaseEmbeddedView"/> for the requested embeddedConnectionResult, otherwise null
        /// </summary>
        /// <param name="embeddedConnectionResult"></param>
        /// <returns><see cref="RemoteDesktopManager.Managers.IBaseEmbeddedView"/> for the requested connection, otherwise null</returns>
        public IBaseEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult)
        {
            return EmbeddedViewManager.GetEmbeddedView(embeddedConnectionResult);
        }

        public Business.Connection CurrentConnection
        {
            get { return EmbeddedViewManager.CurrentConnection; }
        }

        public bool IsDashboardCurrent
        {
            get { return EmbeddedViewManager.IsDashboardCurrent; }
        }

        /// <summary>
        /// The dashboard is the current tab and shows the root (no entry selected).
        /// </summary>
        public bool IsDashboardRootCurrent
        {
            get { return EmbeddedViewManager.IsDashboardCurrent && EmbeddedViewManager.FreEmbeddedDashboard?.IsRootSelected == true; }
        }

        /// <summary>
        /// The macOS front end has no PAM vault dashboard.
        /// </summary>
        public bool IsPamVaultDashboardRootCurrent
        {
            get { return false; }
        }

        public IBaseEmbeddedView CurrentEmbeddedFormView
        {
            get { return EmbeddedViewManager.CurrentEmbeddedView; }
        }
        
        /// <summary>
        /// Constant name identifying this service.
        /// </summary>
        public string ServiceName => "IEmbeddedViewService";

        public void Close(IForm childForm)
        {
            // A form that is not an IFormConnectionContainer is passed on as null.
            EmbeddedViewManager.Close(childForm as IFormConnectionContainer);
        }

        public bool CanUnhideConnection(Business.Connection connection)
        {
            return EmbeddedViewManager.CanUnhideConnection(connection);
        }

        public void FocusDashboard()
        {
            EmbeddedViewManager.FocusDashboard();
        }

        /// <summary>
        /// The entry's documentation is shown on the dashboard here.
        /// </summary>
        public void FocusDocumentation()
        {
            EmbeddedViewManager.FocusDashboard();
        }

        public void FocusContent(bool force)
        {
            EmbeddedViewManager.FocusCurrentView();
        }

        public void FocusEmbeddedView(IBaseEmbeddedView view)
        {
            // The tab whose embedded view is this same instance.
            EmbeddedViewManager.FocusEmbeddedView(container => ReferenceEquals(container.EmbeddedView, view));
        }

        /// <summary>
        /// The macOS front end has no PAM vault dashboard.
        /// </summary>
        public void LoadPamVaultRootDashboardHtml()
        {
        }

        /// <summary>
        /// Updates reach the macOS user through the Sparkle updater, not through a view of this service.
        /// </summary>
        public void OpenUpdateAvailable(System.Version newVersion, string versionHistoryUrl, bool includeBeta, bool autoOpen = true)
        {
        }

        public void LoadRootDashboardHtml(bool doQuickLoad)
        {
            // Assumes FreEmbeddedDashboard is non-null; ReloadSessionTools checks it first but
            // this method does not.
            EmbeddedViewManager.FreEmbeddedDashboard.DashboardRootView.LoadHtml(doQuickLoad);
        }

        public void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, IImage image)
        {
            // Opens the report in a new embedded session with no Connection attached; the returned
            // container is not used.
            IFormConnectionContainer embeddedContainer = EmbeddedViewManager.Open(null, new EmbeddedReportViewerViewController(descriptor, reportResult), false, OpenConnectionMode.NewSession, false, image, true, null);
        }

        public void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Daldevel.Drawing.Image image)
        {
            OpenReportViewer(descriptor, reportResult, (IImage)image);
        }

        public void ReloadSessionTools()
        {
            if (EmbeddedViewManager.FreEmbeddedDashboard != null)
            { 
                EmbeddedViewManager.FreEmbeddedDashboard.LoadSessionTools();
            }
        }

        public bool HasOpenedConnections()
        {
            return EmbeddedViewManager.HasOpenedConnections;
        }

        public void Tick()
        {
            EmbeddedViewManager.Tick();
        }

        public IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected
        {
            get
            {
                return EmbeddedViewManager.EmbeddedConnectionsConnected;
            }
        }
    }
}

/*
 * Declares the embedded view service: it reports the current connection, connection count, open
 * embedded connections and which dashboard is current, and it focuses the dashboard,
 * documentation, content or a given view. It also looks up an embedded view by connection or by
 * EmbeddedConnectionResult, and loads dashboards, report viewers and the update-available page.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IEmbeddedViewService : IService
    {
        int ConnectionCount { get; }

        Connection CurrentConnection { get; }

        /// <summary>
        /// Each element exposes a connection, tab index, connected state, open mode and start time.
        /// </summary>
        IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected { get; }
        
        bool IsDashboardCurrent { get; }
		bool IsDashboardRootCurrent { get; }
		bool IsPamVaultDashboardRootCurrent { get; }

        void Close(IForm childForm);

        void FocusDashboard();

        void FocusDocumentation();

        IBaseEmbeddedView GetEmbeddedView(Connection connection);
		IBaseEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult);

		bool HasOpenedConnections();
        void LoadPamVaultRootDashboardHtml();

        void LoadRootDashboardHtml(bool doQuickLoad);

        void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Daldevel.Drawing.Image image);


        void ReloadSessionTools();

        void Tick();

		bool CanUnhideConnection(Connection connection);
		void OpenUpdateAvailable(Version newVersion, string versionHistoryUrl, bool includeBeta, bool autoOpen = true);
		void FocusContent(bool force);
        void FocusEmbeddedView(IBaseEmbeddedView view);
        IBaseEmbeddedView CurrentEmbeddedFormView { get; }
    }
}

/*
 * Exposes embedded-view state and actions through IEmbeddedViewService by forwarding almost every
 * member to the static EmbeddedViewManager. It holds no state of its own, so each property reads
 * the manager's current tab, dashboard and connection values at the moment it is called. Focus,
 * close and open requests pass straight through, so their ordering and threading rules are those
 * of EmbeddedViewManager.
 */
using Client.Interfaces;
using Client.Views;
using Client.Views.Dashboard;
using Client.Views.Embedded;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedViewService : IEmbeddedViewService
    {
        /// <summary>
        /// Counts only entries whose IsConnected is true, so a listed but disconnected entry is
        /// left out; for example, three entries with two connected give 2.
        /// </summary>
        public int ConnectionCount => EmbeddedConnectionsConnected.Count(e => e.IsConnected);

        public Connection CurrentConnection => EmbeddedViewManager.CurrentConnection;

        public IBaseEmbeddedView CurrentEmbeddedFormView => EmbeddedViewManager.CurrentEmbeddedView;

        public IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected => EmbeddedViewManager.EmbeddedConnectionsConnected;

        /// <summary>
        /// True only when the selected page of the main tab container is the dashboard view itself,
        /// and false when a connection tab is selected.
        /// </summary>
        public bool IsDashboardCurrent => EmbeddedViewManager.MainTabContainer.CurrentPageWidget is EmbeddedDashboardView;

        public bool IsDashboardRootCurrent => EmbeddedViewManager.Dashboard.CurrentDashboard is DashboardRootView;

        public bool IsPamVaultDashboardRootCurrent => EmbeddedViewManager.PamDashboardView.Visible;

        public string ServiceName => nameof(EmbeddedViewService);

        public bool CanUnhideConnection(Connection connection) => EmbeddedViewManager.CanUnhideConnection(connection);

        /// <summary>
        /// The form is cast with as, so a form that is not an IFormConnectionContainer reaches the
        /// manager as null.
        /// </summary>
        public void Close(IForm childForm) => EmbeddedViewManager.Close(childForm as IFormConnectionContainer);

        /// <summary>
        /// The null-conditional call makes this do nothing when no embedded view is current.
        /// </summary>
        public void FocusContent(bool force) => EmbeddedViewManager.CurrentEmbeddedView?.FocusContent();

        /// <summary>
        /// The predicate compares each candidate's EmbeddedView with the given view using ==, so
        /// the match is by the view instance the caller holds.
        /// </summary>
        public void FocusEmbeddedView(IBaseEmbeddedView view) => EmbeddedViewManager.FocusEmbeddedView(v => v.EmbeddedView == view);

        public void FocusDashboard()
        {
        }

        public void FocusDocumentation() => EmbeddedViewManager.focusDocumentation();

        public IBaseEmbeddedView GetEmbeddedView(Connection connection) => EmbeddedViewManager.GetEmbeddedView(connection);

        public IBaseEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult) => EmbeddedViewManager.GetEmbeddedView(embeddedConnectionResult);

        public bool HasOpenedConnections() => EmbeddedViewManager.HasOpenedConnections;

        public void LoadPamVaultRootDashboardHtml()
        {
            DashboardSecondaryView.LoadRootOverview(true);
        }

        public void LoadRootDashboardHtml(bool doQuickLoad)
        {
        }

        /// <summary>
        /// No connection is passed. The viewer is built only from the descriptor and result, and
        /// the remaining flags are the same for every report.
        /// </summary>
        public void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Daldevel.Drawing.Image image) => EmbeddedViewManager.Open(null, new EmbeddedReportViewerView(descriptor, reportResult), false, OpenConnectionMode.Normal, false, image, true);

        public void OpenUpdateAvailable(Version newVersion, string versionHistoryUrl, bool includeBeta, bool autoOpen = true)
        {
            EmbeddedViewManager.OpenUpdateAvailable(newVersion, versionHistoryUrl, includeBeta, autoOpen);
        }

        public void ReloadSessionTools()
        {
        }

        public void Tick()
        {
        }
    }
}

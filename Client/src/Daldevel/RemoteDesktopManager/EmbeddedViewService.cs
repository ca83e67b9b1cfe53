/*
 * Gives the rest of the client one IEmbeddedViewService for embedded views, and most of its
 * members forward to the static EmbeddedViewManager, which holds the shared state: the current
 * connection and view, the connected-view array, the main tab container and the dashboards. The
 * service keeps no state of its own, so every read reflects the manager at that moment. The open
 * methods build a view object and hand it to EmbeddedViewManager.Open with an engine, an open mode
 * and an icon. ServiceInitializer registers a single instance of it under the interface.
 */
using Client;
using Client.Views.Dashboard;
using System;
using System.Linq;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedViewService : IEmbeddedViewService
    {
        /// <summary>
        /// Counts only entries whose IsConnected is true, so an array of three entries where one
        /// reports false gives 2.
        /// </summary>
        public int ConnectionCount
        {
            get { return EmbeddedConnectionsConnected.Count(e => e.IsConnected); }
        }

        public Connection CurrentConnection => EmbeddedViewManager.CurrentConnection;

        public IBaseEmbeddedView CurrentEmbeddedFormView => EmbeddedViewManager.CurrentEmbeddedView;

        public IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected => EmbeddedViewManager.EmbeddedConnectionsConnected;

        /// <summary>
        /// The is test also matches subclasses of EmbeddedDashboardView shown as the main tab's
        /// current page.
        /// </summary>
        public bool IsDashboardCurrent => EmbeddedViewManager.MainTabContainer.CurrentPageWidget is EmbeddedDashboardView;

        public bool IsDashboardRootCurrent => EmbeddedViewManager.Dashboard.CurrentDashboard is DashboardRootView;

        /// <summary>
        /// Unlike the two checks above, this reads the Visible flag of PamDashboardView rather than
        /// testing what is current.
        /// </summary>
        public bool IsPamVaultDashboardRootCurrent => EmbeddedViewManager.PamDashboardView.Visible;
        public string ServiceName => nameof(EmbeddedViewService);

        public bool CanUnhideConnection(Connection connection)
        {
            return EmbeddedViewManager.CanUnhideConnection(connection);
        }

        public void Close(IForm childForm)
        {
            // The as cast hands the manager null when childForm does not implement
            // IFormConnectionContainer.
            EmbeddedViewManager.Close(childForm as IFormConnectionContainer);
        }

        public void FocusContent(bool force)
        {
            EmbeddedViewManager.CurrentEmbeddedView?.FocusContent();
        }

        public void FocusDashboard()
        {
        }

        public void FocusDocumentation()
        {
            EmbeddedViewManager.focusDocumentation();
        }

        public void FocusEmbeddedView(IBaseEmbeddedView view)
        {
            // The manager gets a predicate, and == between interface-typed values compares
            // references, so only the same view instance matches.
            EmbeddedViewManager.FocusEmbeddedView(v => (v.EmbeddedView as IBaseEmbeddedView) == view);
        }

        public IBaseEmbeddedView GetEmbeddedView(Connection connection)
        {
            return EmbeddedViewManager.GetEmbeddedView(connection);
        }

        public IBaseEmbeddedView GetEmbeddedView(EmbeddedConnectionResult embeddedConnectionResult)
        {
            return EmbeddedViewManager.GetEmbeddedView(embeddedConnectionResult);
        }

        public bool HasOpenedConnections()
        {
            return EmbeddedViewManager.HasOpenedConnections;
        }

        public void LoadPamVaultRootDashboardHtml()
        {
            DashboardSecondaryView.LoadRootOverview(true);
        }

        public void LoadRootDashboardHtml(bool doQuickLoad)
        {
        }

        public void OpenAvaloniaReport(ConnectionEngine engine, ReportDescriptor reportDescriptor)
        {
        }

        public void OpenRecordingPlayer(ConnectionEngine engine, SessionRecordingEpisodeEntity sessionRecording, Uri uri)
        {
            // Opened with OpenConnectionMode.MainTab and the session recording SVG icon, where the
            // report viewer uses Default mode and the caller's image.
            EmbeddedViewManager.Open(engine, null,
                new EmbeddedRecordingPlayerView(sessionRecording, uri), false,
                OpenConnectionMode.MainTab, false, ImageResources.GetSvgLargeImage(SvgNames.SessionRecording), true);
        }

        public void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Image image)
        {
            // The engine comes from EngineCurrencyManager.CurrentUIEngine, while the recording
            // player receives its engine from the caller.
            var engine = EngineCurrencyManager.CurrentUIEngine;
            EmbeddedViewManager.Open(engine, null, new EmbeddedReportViewerView(descriptor, reportResult),
                                     false, OpenConnectionMode.Default, false, image, true);
        }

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

/*
 * Plays a session recording in an embedded web view opened at the given address, with a title
 * built from the recording's connection name and creation date. A new-window request undocks the
 * view, or opens the requested address with xdg-open if the view is already undocked. A download
 * request saves the recording file chosen through a save dialog.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.IO;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Client.Views.Embedded;

namespace Client.Views.Embedded
{
    public class EmbeddedRecordingPlayerView : BaseEmbeddedView
    {
        private readonly WebView webView;
        private readonly TerminalPlaybackTRPView terminalPlaybackTrpView;
        private readonly SessionRecordingEpisodeEntity sessionRecordingEpisodeEntity;
        private readonly Uri uri;

        public EmbeddedRecordingPlayerView(SessionRecordingEpisodeEntity sessionRecordingEpisodeEntity, Uri uri) :
            base(null)
        {
            this.sessionRecordingEpisodeEntity = sessionRecordingEpisodeEntity;
            this.uri = uri;

            this.webView = new WebView(false) { Visible = true, Sensitive = true };
            this.webView.OnDecidePolicyForNewWindowActionHandler += this.WebViewOnOnDecidePolicyForNewWindowActionHandler;
            this.webView.OnDownloadStartedHandler += WebViewOnOnDownloadStartedHandler;
            this.Add(this.webView);

            this.webView.Open(this.uri.ToString());

            Title = $"{UIResources.lblRecording} - {this.sessionRecordingEpisodeEntity.ConnectionName} {this.sessionRecordingEpisodeEntity.CreationDate}";
        }

        private IntPtr WebViewOnOnDecidePolicyForNewWindowActionHandler(IntPtr view, IntPtr decision, WebView.WebKitNavigationType type)
        {
            // While the view is docked, a new-window request only undocks it; a later request made
            // while undocked opens the address externally.
            if (EmbeddedViewManager.IsUndocked(this))
            {
                var uri = new Uri(WebView.GetNavigationRequestUri(decision));
                Process.Start("xdg-open", uri.OriginalString);
            }
            else
            {
                Undock();
            }
            return IntPtr.Zero;
        }

        private void WebViewOnOnDownloadStartedHandler(IntPtr contentmanager, IntPtr download, IntPtr user_data)
        {
            // The save dialog is seeded from the recording address. For a path ending in
            // /files/rec.mp4, the filter is mp4, the suggested name is rec.mp4 and the folder is
            // Downloads in the user's profile.
            UIManager.ShowSavePanel(new[] { System.IO.Path.GetExtension(uri.AbsolutePath).Trim('.') }, System.IO.Path.GetFileName(uri.AbsolutePath),
                (filename) =>
                {
                    // A cancelled dialog or an empty choice saves nothing.
                    if (string.IsNullOrEmpty(filename))
                        return;
                    try
                    {
                        using (var wc = new WebClient())
                        {
                            // The file is fetched again from the view's own address rather than
                            // from the started download. Any failure is shown as an error message.
                            wc.DownloadFile(uri, filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }
                }, System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
        }
    }
}

/*
 * One row in a download list that tracks a single WebKit download. Setting Download hooks the
 * destination notification and the failed, finished and destination-created signals. Destination
 * creation then starts progress tracking through data-received. State moves to Downloading, then
 * possibly Cancelled or Error, and to Finished at the end unless one of those was set. Messages
 * pass through download.Data["error"]; the finish handler reads it, shows an error or a success
 * link, raises a tray notification and unhooks the handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Controls;

public class WebSessionDownloadListItem : BaseView
{
    /// <summary>
    /// Raised from the finish handler whatever the outcome, including cancel and error.
    /// </summary>
    public event System.Action OnDownloadComplete;

    [UI] readonly Label lblDownload = null;
    [UI] readonly ProgressBar progressBar = null;
    [UI] readonly Gtk.Button butCancel = null;
    [UI] readonly Gtk.Button butClose = null;

    /// <summary>
    /// Assigned only through the Download init accessor, so the handlers are hooked once per item.
    /// </summary>
    readonly WebKitDownload download;
    public WebSessionDownloadListItem()
    : base(
        "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Controls/WebSessionDownloadListItem.cs")
    {
    }

    public WebKitDownload Download
    {
        get => this.download;
        init
        {
            this.download = value;
            download.AddNotification("destination", WebSessionDownloadListItem.OnDownload_NotifyDestination);
            this.download.Failed += OnDownload_OnFailed;
            this.download.Finished += Download_OnFinished;
            this.download.DestinationCreated += this.OnDownload_OnDestinationCreated;
        }
    }

    public DownloadState State { get; private set; }

    public void OnCancel(object sender, EventArgs args)
    {
        // Set before Cancel so the failure handler sees Cancelled and keeps the cancel message.
        this.State = DownloadState.Cancelled;

        // An existing message is replaced, so after cancelling the key always holds the cancelled
        // text.
        if (this.Download.Data.Contains("error"))
        {
            this.Download.Data["error"] = MsgResources.DownloadCancelled;
        }
        else
        {
            this.Download.Data.Add("error", MsgResources.DownloadCancelled);
        }

        this.Download.Cancel();
    }

    public void OnClose(object sender, EventArgs args)
    {
        (this.Parent as Container)?.Remove(this);
        this.Dispose();
    }

    /// <summary>
    /// When the chosen file already exists, picks "name (n).ext" with the first free n. If
    /// report.pdf and report (1).pdf exist, the result is report (2).pdf. The notification is
    /// removed before Destination is set, so that assignment does not run this handler again.
    /// </summary>
    private static async void OnDownload_NotifyDestination(object o, GLib.NotifyArgs args)
    {
        if (o is not WebKitDownload download)
        {
            return;
        }

        string destination = new Uri(download.Destination).LocalPath;

        if (!File.Exists(destination))
        {
            return;
        }

        int num = 0;
        string newDestination;
        string destDir = System.IO.Path.GetDirectoryName(destination);

        do
        {
            newDestination = $"{System.IO.Path.GetFileNameWithoutExtension(destination)} ({++num}){System.IO.Path.GetExtension(destination)}";
        } while (File.Exists(System.IO.Path.Combine(destDir, newDestination)));

        download.RemoveNotification("destination", OnDownload_NotifyDestination);
        download.Destination = "file://" + System.IO.Path.Combine(destDir, newDestination);
    }

    private async void OnDownload_OnDataReceived(object o, ReceivedDataArgs args)
    {
        if (o is not WebKitDownload download)
        {
            return;
        }

        double progress = download.EstimatedProgress;

        this.progressBar.Fraction = progress;

        // Progress is truncated, so 0.456 shows as "45%".
        this.progressBar.Text = ((int)(progress * 100)) + "%";
    }

    private async void OnDownload_OnDestinationCreated(object o, CreatedDestinationArgs args)
    {
        // State changes to Downloading even when the sender is not a WebKitDownload.
        this.State = DownloadState.Downloading;

        if (o is not WebKitDownload download)
        {
            return;
        }

        this.lblDownload.Text = System.IO.Path.GetFileName(new Uri(download.Destination, UriKind.Absolute).LocalPath);
        download.DataReceived += this.OnDownload_OnDataReceived;
    }

    private async void OnDownload_OnFailed(object o, EventArgs args)
    {
        // A cancelled download keeps its state and its cancel message.
        if (this.State is DownloadState.Cancelled)
        {
            return;
        }

        this.State = DownloadState.Error;

        if (o is not WebKitDownload download)
        {
            return;
        }

        if (!download.Data.Contains("error"))
        {
            download.Data.Add("error", MsgResources.DownloadError);
        }
    }

    private async void Download_OnFinished(object o, EventArgs args)
    {
        // Finished is set only when no cancel or error was recorded.
        if (this.State is not DownloadState.Cancelled and not DownloadState.Error)
        {
            this.State = DownloadState.Finished;
        }

        // Raised before the buttons and label are updated.
        this.OnDownloadComplete?.Invoke();

        this.butCancel.Visible = false;
        this.butClose.Visible = true;

        if (o is not WebKitDownload download)
        {
            return;
        }

        try
        {
            // Unhooks every handler so no later signal reaches this item.
            download.DataReceived -= this.OnDownload_OnDataReceived;
            download.DestinationCreated -= OnDownload_OnDestinationCreated;
            download.Failed -= OnDownload_OnFailed;
            download.Finished -= Download_OnFinished;

            if (download.Data.Contains("error"))
            {
                // The error text becomes the row label and the tray message, and the progress bar
                // is hidden.
                string error = (string)(download.Data?["error"] ?? string.Empty);

                this.lblDownload.Text = error;
                this.progressBar.Visible = false;

                TrayNotifierManager.ShowStatusToolTip(error, string.Empty, "Download", false, default, NotificationCategory.Error);
            }
            else
            {
                // The success label links the file name to the destination URI.
                string content = string.Format(MsgResources.FileDownloadedSuccessfullyX, $"<a href=\"{download.Destination}\">{System.IO.Path.GetFileName(new Uri(download.Destination, UriKind.Absolute).LocalPath)}</a>");

                this.lblDownload.Markup = content;
                this.progressBar.Visible = false;

                TrayNotifierManager.ShowStatusToolTip(MsgResources.DownloadComplete, string.Format(MsgResources.FileDownloadedSuccessfullyX, content), "Download", false, default, NotificationCategory.Message);
            }
        }
        catch (Exception e)
        {
            // Failures while updating the UI or notifying are logged, not rethrown.
            LogManager.LogSilentError(e);
        }
    }
}

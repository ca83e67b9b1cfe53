/*
 * Shows a waiting dialog for one Keeper login step (device approval, two-factor confirmation or
 * data-key delivery), chosen by which constructor is used. Each public constructor first runs the
 * private one to load the widgets, then stores its channel, starts a background worker and sets
 * which controls apply. The worker polls the matching KeeperManager flag and, once it is set,
 * closes the dialog with a Reject response on the GTK thread; hiding the dialog first cancels the
 * worker. When the channel takes a typed code, the caller reads it through PushCode.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using KeeperSecurity.Authentication;
using Gtk;

namespace Client.Windows;

public class KeeperConfirmationWindow : BaseModalDialog
{
    [Builder.Object]
    private readonly Image imgTitle;
    [Builder.Object]
    private readonly Entry txtCode;
    [Builder.Object]
    private readonly Label lblCode;
    [Builder.Object]
    private readonly Label lblInvalidCode;
    [Builder.Object]
    private readonly Button butOk;

    /// <summary>
    /// Each constructor sets one of these three channels; the worker loop and SetControlStates test
    /// which one is present.
    /// </summary>
    private readonly IDataKeyChannelInfo dataKeyChannel;
    private readonly IDeviceApprovalChannelInfo deviceApprovalChannel;
    private readonly bool invalidCode;
    private readonly ITwoFactorChannelInfo twoFactorChannel;

    private BackgroundWorker worker;

    public KeeperConfirmationWindow(IDataKeyChannelInfo channel) : this(BuilderHelper.CreateBuilder())
    {
        dataKeyChannel = channel;
        InitializeWorker();
        SetControlStates();
    }

    public KeeperConfirmationWindow(IDeviceApprovalChannelInfo channel, bool invalidCode = false) : this(BuilderHelper
        .CreateBuilder())
    {
        deviceApprovalChannel = channel;
        this.invalidCode = invalidCode;
        InitializeWorker();
        SetControlStates();
    }

    public KeeperConfirmationWindow(ITwoFactorChannelInfo channel, bool invalidCode = false) : this(BuilderHelper
        .CreateBuilder())
    {
        twoFactorChannel = channel;
        this.invalidCode = invalidCode;
        InitializeWorker();
        SetControlStates();
    }

    private KeeperConfirmationWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(KeeperConfirmationWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();
    }

    public string PushCode => txtCode.Text;

    /// <summary>
    /// Requests cancellation, which the polling loop sees at its next pass, then detaches the
    /// handler and disposes the worker.
    /// </summary>
    private void OnHide(object sender, EventArgs args)
    {
        if (worker == null)
        {
            return;
        }

        worker.CancelAsync();
        worker.DoWork -= Worker_OnDoWork;
        worker.Dispose();
    }

    private void InitializeWorker()
    {
        worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        worker.DoWork += Worker_OnDoWork;
        worker.RunWorkerAsync();
    }

    private void SetControlStates()
    {
        // The code entry and the OK button apply only to OTP device approval and app-code
        // two-factor channels; other channels only wait.
        lblCode.Sensitive = deviceApprovalChannel is IDeviceApprovalOtpInfo || twoFactorChannel is ITwoFactorAppCodeInfo;
        txtCode.Sensitive = deviceApprovalChannel is IDeviceApprovalOtpInfo || twoFactorChannel is ITwoFactorAppCodeInfo;

        butOk.Visible = deviceApprovalChannel is IDeviceApprovalOtpInfo || twoFactorChannel is ITwoFactorAppCodeInfo;
        lblInvalidCode.Visible = invalidCode;
    }

    private void Worker_OnDoWork(object sender, DoWorkEventArgs e)
    {
        // Only the set channel's condition can hold, so the loop waits on its flag; a null channel
        // argument makes every condition false and the dialog closes at once.
        while ((deviceApprovalChannel != null && !KeeperManager.DeviceApprovalDone) ||
               (twoFactorChannel != null && !KeeperManager.TwoFactorDone) ||
               (dataKeyChannel != null && !KeeperManager.DataKeyReceived))
        {
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Polls about three times a second, so cancellation is noticed up to 350 ms after it
            // is requested.
            Thread.Sleep(350);
        }

        // Closing on completion answers Reject; this is handed to the GTK main thread.
        Gtk.Application.Invoke(delegate
        {
            Respond(ResponseType.Reject);
            Hide();
        });
    }
}

/*
 * Modal dialog that displays a connection's username, domain, password and one-time password, each
 * with a copy button that records the action through DataEntryConnectionTypeManager. The
 * constructor fills the fields from the credential info, builds OTP settings from either a key or
 * a fixed code, and starts two timers whose ticks are moved onto the GTK thread with
 * Application.Invoke. The one-second refresh timer regenerates the code through RefreshUI until
 * generation is impossible or fails. The five-minute close timer clicks OK, but only once OTP
 * settings exist.
 */
using System;
using System.ComponentModel;
using System.Timers;
using Client.Helpers;
using Client.Properties;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using RemoteDesktopManager.AddOn;
using Timer = System.Timers.Timer;

namespace Client.Windows;

public class ViewPasswordWindow : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtUsername;
    [Builder.Object] private readonly Entry txtDomain;
    [Builder.Object] private readonly Entry txtOTPCode;
    [Builder.Object] private readonly CheckButton chkMaskPassword;
    [Builder.Object] private readonly Label lblConnection;
    [Builder.Object] private readonly Label lblFolder;
    [Builder.Object] private readonly Label lblTimeRemaining;
    [Builder.Object] private readonly Label lblRemainingSeconds;
    [Builder.Object] private readonly Button butCopyUsername;
    [Builder.Object] private readonly Button butCopyDomain;
    [Builder.Object] private readonly Button butCopyPassword;
    [Builder.Object] private readonly Button butCopyOTP;
    [Builder.Object] private readonly Button butOk;
    [Builder.Object] private readonly Image imgConnection;
    [Builder.Object] private readonly SizeGroup sgUsername;
    [Builder.Object] private readonly SizeGroup sgDomain;
    [Builder.Object] private readonly SizeGroup sgPassword;
    [Builder.Object] private readonly SizeGroup sgOTP;
    /// <summary>
    /// Wraps the builder's txtPassword widget together with the mask checkbox; it is built in code
    /// rather than bound by Builder.Object.
    /// </summary>
    private readonly PasswordEntry txtPassword;
    private readonly Connection connection;
    private readonly CredentialInfo credentialInfo;
    private readonly bool showDomain;
    private readonly bool showUsername;
    private readonly string userName;
    private readonly string domain;
    private readonly string password;
    /// <summary>
    /// Never null after construction, because a missing prompt is replaced by an empty
    /// OpenSessionComment before the copy handlers pass it on.
    /// </summary>
    private readonly OpenSessionComment prompt;

    public ViewPasswordWindow(Connection connection, CredentialInfo credentialInfo, OpenSessionComment prompt,
        bool showUsername = true, bool showDomain = true)
        : this(connection, credentialInfo, prompt, showUsername, showDomain, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the constructor
    /// wraps both handlers in Gtk.Application.Invoke.
    /// </summary>
    private readonly Timer closeTimer = new();
    private readonly Timer refreshTimer = new();

    private ViewPasswordWindow(Connection connection, CredentialInfo credentialInfo, OpenSessionComment prompt,
        bool showUsername, bool showDomain, Builder builder)
        : base(builder.GetRawOwnedObject(nameof(ViewPasswordWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        // 300000 ms is five minutes; ticks while otpInfo is null are ignored and the timer keeps
        // running.
        closeTimer.Interval = 300000;
        closeTimer.Elapsed += (s, e) => Gtk.Application.Invoke((_, _) => CloseTimer_OnTick(s, e));
        closeTimer.Start();

        refreshTimer.Interval = 1000;
        refreshTimer.Elapsed += (s, e) => Gtk.Application.Invoke((_, _) => OnRefreshTimer_OnTick(s, e));
        refreshTimer.Start();

        txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), chkMaskPassword)
        {
            TouchConnection = connection
        };

        this.connection = connection;
        this.credentialInfo = credentialInfo;
        this.prompt = prompt ?? new OpenSessionComment();
        this.showUsername = showUsername;
        this.showDomain = showDomain;

        // Without a connection the header is blanked and a generic session icon is used; RefreshUI
        // then stops the refresh timer unless otpInfo came from the credential info.
        if (connection is not null)
        {
            lblConnection.Text = connection.GetNameExpanded();
            lblFolder.Text = connection.GroupMain;
            imgConnection.Pixbuf = (Pixbuf)ImageManager.GetLargeImage(connection);
        }
        else
        {
            lblConnection.Text = string.Empty;
            lblFolder.Text = string.Empty;
            imgConnection.Pixbuf = (Pixbuf)ImageResources.GetRibbonLarge(SvgNames.Session);
        }

        if (credentialInfo is not null)
        {
            txtUsername.Text = credentialInfo.UserName;
            txtDomain.Text = credentialInfo.Domain;
            txtPassword.Password = credentialInfo.Password;

            // A stored key takes precedence over a stored code. A key is turned into settings that
            // generate a new code on each tick, while a fixed code is shown as is and sets
            // otpInfo.Code, which suppresses both the countdown and the refresh ticks.
            if (!string.IsNullOrEmpty(credentialInfo.OTPKey))
            {
                otpInfo = new OTPInfo
                {
                    CodeSize = credentialInfo.OTPCodeSize.ToOTPCodeSize(),
                    HashAlgorithm = credentialInfo.OTPHashAlgorithm.ToOTPHashAlgorithm(),
                    Key = credentialInfo.OTPKey,
                    QRCodeAccountName = credentialInfo.OTPAccountName,
                    QRCodeApplicationName = credentialInfo.OTPApplicationName,
                    TimeStep = credentialInfo.OTPTimeStep,
                };
            }
            else if (!string.IsNullOrEmpty(credentialInfo.OTPCode))
            {
                otpInfo = new OTPInfo
                {
                    Code = credentialInfo.OTPCode,
                };
                txtOTPCode.Text = credentialInfo.OTPCode;
            }
        }

        // The password starts masked when the saved mask state is on, or whenever saving that
        // state is turned off; with saving off it is always masked.
        chkMaskPassword.Active = OptionManager.OptionExtension.FrmViewPasswordMaskPassword ||
                                 OptionManager.Options.SaveViewPasswordMaskPasswordState == false;

        // Runs once immediately so the first OTP code and countdown appear before the first timer
        // tick.
        RefreshUI();
        SetControlStates();
    }

    private bool isRefreshingUI;

    /// <summary>
    /// Either built in the constructor from the credential info or taken from the first successful
    /// generated result; a non-empty Code marks a fixed code.
    /// </summary>
    private OTPInfo otpInfo;

    private void RefreshUI()
    {
        // Guards against reentry, so a tick that arrives while the last one is still running is
        // skipped.
        if (isRefreshingUI)
        {
            return;
        }
        isRefreshingUI = true;

        try
        {
            OtpResult otpResult;

            // With no OTP settings yet, generation falls back to the connection. The refresh timer
            // is stopped, and never restarted here, when there is no connection, for the three
            // credential types listed, or when AllowOTPRetrieval is set.
            if (otpInfo is null)
            {
                if (connection is null)
                {
                    refreshTimer.Stop();
                    return;
                }

                switch (connection.Credentials.CredentialType)
                {
                    case CredentialResolverConnectionType.ManuallyR:
                    case CredentialResolverConnectionType.DropboxR:
                    case CredentialResolverConnectionType.PamKubernetesR:
                    {
                        refreshTimer.Stop();
                        return;
                    }
                    default:
                    {
                        if (connection.Credentials.AllowOTPRetrieval)
                        {
                            refreshTimer.Stop();
                            return;
                        }

                        otpResult = OtpHelper.Generate(connection, false, false);

                        break;
                    }
                }
            }
            else
            {
                otpResult = OtpHelper.Generate(otpInfo);
            }

            // A null result, a non-success status or a code of "0" stops refreshing, and
            // SetControlStates hides the OTP row when its text is empty or "0".
            if (otpResult is null || otpResult.Status != OTPResultStatus.Success || otpResult.Code == "0")
            {
                refreshTimer.Stop();
                return;
            }

            // Caches the generated settings so later ticks call Generate(otpInfo) directly instead
            // of resolving them from the connection again.
            if (otpInfo is null)
            {
                otpInfo = otpResult.OTPInfo;
            }

            // A view is recorded only when a new, non-empty code is about to replace the shown
            // one, so each distinct code is logged once rather than every second.
            if (!string.IsNullOrEmpty(otpResult.Code) && txtOTPCode.Text != otpResult.Code)
            {
                DataEntryConnectionTypeManager.TouchViewPassword(connection, null, string.Empty, credentialInfo?.UserName);
            }

            txtOTPCode.Text = otpResult.Code;

            // The countdown only applies to generated codes; a fixed code has no remaining time.
            if (string.IsNullOrEmpty(otpInfo.Code))
            {
                lblRemainingSeconds.Text = otpResult.RemainingSeconds.ToString();
            }
        }
        finally
        {
            // Cleared in finally so an early return or an exception cannot leave the guard set,
            // and control states are refreshed on every path.
            isRefreshingUI = false;
            SetControlStates();
        }
    }

    private void SetControlStates()
    {
        SetPasswordTextbox();

        lblRemainingSeconds.Visible = string.IsNullOrEmpty(otpInfo?.Code);
        lblTimeRemaining.Visible = string.IsNullOrEmpty(otpInfo?.Code);
    }

    /// <summary>
    /// Each SizeGroup collects one row's widgets, so setting Visible over its Widgets shows or
    /// hides the whole row. Sensitive disables an entry and its copy button when the value is
    /// empty.
    /// </summary>
    private void SetPasswordTextbox()
    {
        // Username
        sgUsername.Widgets.ForEach(widget => widget.Visible = showUsername);
        txtUsername.Sensitive = butCopyUsername.Sensitive = !string.IsNullOrEmpty(txtUsername.Text);

        // Domain
        sgDomain.Widgets.ForEach(widget => widget.Visible = showDomain && !string.IsNullOrEmpty(txtDomain.Text));
        txtDomain.Sensitive = butCopyDomain.Sensitive = !string.IsNullOrEmpty(txtDomain.Text);

        // Password
        txtPassword.Sensitive = butCopyPassword.Sensitive = !string.IsNullOrEmpty(txtPassword.Password);

        // OTP
        txtOTPCode.Sensitive = butCopyOTP.Sensitive = !string.IsNullOrEmpty(txtOTPCode.Text);
        sgOTP.Widgets.ForEach(widget => widget.Visible = !string.IsNullOrEmpty(txtOTPCode.Text) && txtOTPCode.Text != "0");
    }

    /// <summary>
    /// Auto-closes only when OTP settings exist, by clicking the OK button programmatically;
    /// stopping first makes this happen once.
    /// </summary>
    private void CloseTimer_OnTick(object sender, EventArgs e)
    {
        if (otpInfo is null)
        {
            return;
        }

        closeTimer.Stop();
        butOk.Click();
    }

    /// <summary>
    /// A fixed code never changes, so ticks are ignored once otpInfo.Code is set, though the timer
    /// itself keeps running.
    /// </summary>
    private void OnRefreshTimer_OnTick(object s, EventArgs args)
    {
        if (!string.IsNullOrEmpty(otpInfo?.Code))
        {
            return;
        }

        RefreshUI();
    }

    /// <summary>
    /// Each copy handler shows the tooltip and records the touch only if the clipboard copy
    /// succeeded; only the password copy passes the credential description.
    /// </summary>
    private void OnCopyUsername(object sender, EventArgs args)
    {
        if (ClipboardManager.Copy(txtUsername.Text))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge, true);
            DataEntryConnectionTypeManager.TouchCopyUserName(connection, prompt, string.Empty, credentialInfo?.UserName);
        }
    }

    private void OnCopyDomain(object sender, EventArgs args)
    {
        if (ClipboardManager.Copy(txtDomain.Text))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge, true);
            DataEntryConnectionTypeManager.TouchCopyDomain(connection, prompt, string.Empty, credentialInfo?.UserName);
        }
    }

    private void OnCopyPassword(object sender, EventArgs args)
    {
        if (ClipboardManager.Copy(txtPassword.Password))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge, true);
            DataEntryConnectionTypeManager.TouchCopyPassword(connection, prompt, credentialInfo?.Description, credentialInfo?.UserName);
        }
    }

    private void OnCopyOTP(object sender, EventArgs args)
    {
        if (ClipboardManager.Copy(txtOTPCode.Text))
        {
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyOTPLarge, true);
            DataEntryConnectionTypeManager.TouchCopyOneTimePassword(connection, prompt, string.Empty, credentialInfo?.UserName);
        }
    }

    /// <summary>
    /// Persists the mask checkbox state for the next opening; the timers are stopped and disposed
    /// only in OnDestroy.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
        OptionManager.OptionExtension.FrmViewPasswordMaskPassword = chkMaskPassword.Active;

        Hide();
    }

    private void OnDestroy(object sender, EventArgs args)
    {
        closeTimer.Stop();
        closeTimer.Dispose();

        refreshTimer.Stop();
        refreshTimer.Dispose();
    }
}

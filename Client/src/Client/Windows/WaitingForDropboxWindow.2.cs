/*
 * Modal dialog shown while a Dropbox OAuth sign-in using PKCE completes. The constructor sends the
 * authorization request on a background thread and, in redirect mode, starts the manager's HTTP
 * listener to catch the redirect. A one-second timer pulses the progress bar. Once DropBoxManager
 * holds an access token, the timer closes the listener and responds Yes on the UI thread. Without
 * redirect, the user types the code into txtCode and confirms with OK, and callers read it through
 * Code.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Dropbox.Api;
using GLib;
using Gtk;
using Timer = System.Timers.Timer;

namespace Client.Windows;

public class WaitingForDropboxWindow : BaseModalDialog
{
    [Builder.Object] private readonly ProgressBar progressBar;
    [Builder.Object] private readonly Box boxCode;
    [Builder.Object] private readonly Button butOk;
    [Builder.Object] private readonly Entry txtCode;
    private readonly Timer timer;
    private readonly PKCEOAuthFlow oAuthFlow;
    private readonly bool redirect;

    public WaitingForDropboxWindow(PKCEOAuthFlow oAuthFlow, bool redirect)
        : this(oAuthFlow, redirect, BuilderHelper.CreateBuilder())
    {
        // The timer starts only here, after the private constructor has wired its handler and the
        // background request is already under way.
        progressBar.Pulse();
        timer.Start();
    }

    private WaitingForDropboxWindow(PKCEOAuthFlow oAuthFlow, bool redirect, Builder builder)
        : base(builder.GetRawOwnedObject(nameof(WaitingForDropboxWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.oAuthFlow = oAuthFlow;
        this.redirect = redirect;

        timer = new Timer(1000);
        timer.Elapsed += Timer_Login_Tick;

        SetControlStates();

        ThreadManager.ExecuteInBackground(_ =>
        {
            DropBoxManager.SendAuthorizationRequest(this.oAuthFlow, this.redirect);

            if (this.redirect)
            {
                DropBoxManager.HttpListener.Start();
                DropBoxManager.HandleOAuth2Redirect(this.oAuthFlow);
            }
        });
    }

    public string Code => txtCode.Text;

    private void SetControlStates()
    {
        boxCode.Visible = !redirect;
        butOk.Visible = !redirect;
        // OK is enabled only in code-entry mode and only once some code is typed; OnCodeChanged
        // reevaluates this on every edit.
        butOk.Sensitive = !redirect && !string.IsNullOrEmpty(txtCode.Text);
    }

    private void Timer_Login_Tick(object sender, EventArgs e)
    {
        ThreadManager.Invoke(() => progressBar.Pulse());

        // The timer keeps ticking until a token exists; closing it first prevents a second
        // response from a later tick.
        if (string.IsNullOrEmpty(DropBoxManager.DropboxAccessToken)) return;
        timer.Enabled = false;
        timer.Close();

        ThreadManager.Invoke(() =>
        {
            DropBoxManager.CloseHttpListener();
            Respond(ResponseType.Yes);
            Hide();
        });
    }

    private void OnCodeChanged(object sender, EventArgs e)
    {
        SetControlStates();
    }

    private void OnCancel(object sender, EventArgs e)
    {
        timer.Enabled = false;
        timer.Close();
        DropBoxManager.CloseHttpListener();
        Respond(ResponseType.Cancel);

        Hide();
    }

    private void OnOk(object sender, EventArgs e)
    {
        timer.Enabled = false;
        timer.Close();
        DropBoxManager.CloseHttpListener();
        Respond(ResponseType.Ok);

        Hide();
    }
}

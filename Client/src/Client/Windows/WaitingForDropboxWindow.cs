/*
 * Waits for a Dropbox sign-in started through a PKCE OAuth flow. The constructor sends the
 * authorization request on a background thread. In redirect mode it also starts the local HTTP
 * listener and lets DropBoxManager handle the redirect, and a one-second timer polls for an access
 * token and answers Apply once one appears. Without redirect, the user pastes the code into the
 * entry and confirms with OK, and the caller then reads Code. Every exit stops the timer and
 * closes the listener before responding.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using DropBoxManager = Daldevel.RemoteDesktopManager.Managers.DropBoxManager;

namespace Client.Windows
{
    public class WaitingForDropboxWindow : BaseModalDialog
    {
        [Builder.Object] private readonly ProgressBar progressBar;
        [Builder.Object] private readonly Box boxCode;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtCode;

        private readonly System.Timers.Timer timer;
        private readonly Dropbox.Api.PKCEOAuthFlow oAuthFlow;
        private readonly bool redirect;
        
        /// <summary>
        /// The private constructor builds the widgets and the timer. Pulsing and starting the timer
        /// happen only after it returns.
        /// </summary>
        public WaitingForDropboxWindow(Dropbox.Api.PKCEOAuthFlow oAuthFlow, bool redirect) : this(oAuthFlow, redirect, Client.Helpers.BuilderHelper.CreateBuilder())
        {
            this.progressBar.Pulse();
            this.timer.Start();
        } 

        private WaitingForDropboxWindow(Dropbox.Api.PKCEOAuthFlow oAuthFlow, bool redirect, Builder builder) : base(builder.GetRawOwnedObject(nameof(WaitingForDropboxWindow)))
        {
            builder.Autoconnect(this);
            Client.Helpers.BuilderHelper.Translate(this);

            this.oAuthFlow = oAuthFlow;
            this.redirect = redirect;

            this.timer = new System.Timers.Timer(1000);
            this.timer.Elapsed += Timer_Login_Tick;
           
            SetControlStates();

            ThreadManager.ExecuteInBackground(_ =>
            {
                DropBoxManager.SendAuthorizationRequest(this.oAuthFlow, redirect);
                if (redirect)
                {
                    DropBoxManager.HttpListener.Start();
                    DropBoxManager.HandleOAuth2Redirect(this.oAuthFlow);
                }
            });
        } //ctor
        
        public string Code => this.txtCode.Text;

        /// <summary>
        /// The code box and OK button are shown only without redirect. OK is enabled only once the
        /// entry holds text.
        /// </summary>
        private void SetControlStates()
        {
            boxCode.Visible = !this.redirect;
            butOk.Visible = !this.redirect;
            butOk.Sensitive = !this.redirect && !string.IsNullOrEmpty(this.txtCode.Text);
        }
        
        /// <summary>
        /// Ticks run on a timer thread, so the pulse, closing the listener and the response all go
        /// through ThreadManager.Invoke. The timer is stopped and closed first so that polling ends
        /// once a token is found.
        /// </summary>
        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() => this.progressBar.Pulse());
            if (!string.IsNullOrEmpty(DropBoxManager.DropboxAccessToken))
            {
                this.timer.Enabled = false;
                this.timer.Close();
                
                ThreadManager.Invoke(() =>
                {
                    DropBoxManager.CloseHttpListener();
                    Respond(ResponseType.Apply);
                    Hide();
                });
            }
        } //Timer_Login_Tick

        private void OnCodeChanged(object sender, EventArgs e)
        {
            this.SetControlStates();
        }
        
        private void OnCancel(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            this.timer.Close();
            DropBoxManager.CloseHttpListener();
            this.Respond(ResponseType.Cancel);
            this.Hide();
        } //Cancel

        private void OnOk(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            this.timer.Close();
            DropBoxManager.CloseHttpListener();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}

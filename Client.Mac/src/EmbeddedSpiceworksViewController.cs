/*
 * Opens a Spiceworks web page in an embedded browser and can fill in its login form automatically.
 * Connect builds the page address from the connection's mode, then either opens a new tab or
 * reuses the existing browser. Each ProcessAction call restarts a 500 ms timer. When the timer
 * fires, TimerTick tries the auto-login once. _HasConnect stops further login attempts until
 * Reconnect clears it.
 */
using System;
using WebKit;
using AppKit;
using ObjCRuntime;
using System.Web;

using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Databases;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSpiceworksViewController")]
    public class EmbeddedSpiceworksViewController : EmbeddedWebBrowserPagerViewController
    {
        private Daldevel.RemoteDesktopManager.Business.Connection _Connection;

        public EmbeddedSpiceworksViewController (EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
            // Elapsed is raised on a thread-pool thread, so TimerTick routes browser access
            // through Kernel.UIService.Invoke.
            _Timer.Elapsed += delegate { TimerTick(); };
		}

		private bool _HasConnect = false;

		public override bool Connect ()
		{
			_Connection = this.Connection;

			Connection.Spiceworks.UserNameControlId = "login";
			Connection.Spiceworks.PasswordControlId = "password";
			Connection.Spiceworks.SubmitControlId = "submit";

			Connection.Spiceworks.ScriptErrorsSuppressed = true;

			// The mode checks are separate ifs, so a mode not listed leaves Url as it was. For
			// example, device mode with host h, GroupId 3 and DeviceId 7 gives
			// h/hardware/only/group/3/state/7.
			if (Connection.Spiceworks.Mode == SpiceworksMode.user)
			{
				this.Url = Connection.Spiceworks.Host + "/users";
			}

			if (Connection.Spiceworks.Mode == SpiceworksMode.assignment)
			{
				this.Url = Connection.Spiceworks.Host + "/hardware/assignment";
			}

			if (Connection.Spiceworks.Mode == SpiceworksMode.group)
			{
				this.Url = Connection.Spiceworks.Host + "/hardware/only/group/" + Connection.Spiceworks.GroupId.ToString();
			}

			if (Connection.Spiceworks.Mode == SpiceworksMode.device)
			{
				this.Url = Connection.Spiceworks.Host + "/hardware/only/group/" + Connection.Spiceworks.GroupId.ToString() + "/state/" + Connection.Spiceworks.DeviceId.ToString();
			}

			// The first Connect opens a tab and attaches the frame-load delegate. Later calls only
			// navigate the existing browser.
			if (WebBrowser == null)
			{
                var context = OpenNewTab(Url);

				WebBrowser.FrameLoadDelegate = new Client.Controls.EmbeddedWebBrowserFrameLoadDelegate(this, 500);
			}
			else
			{
				WebBrowser.Navigate(Url);
			}
			return true;
		}

		public override void ProcessAction ()
		{
			base.ProcessAction ();

            // Restarting the timer on every call means that quick repeated calls lead to a single
            // tick, 500 ms after the last call.
            _Timer.Stop();
            _Timer.Interval = 500;
            _Timer.Start();
		}

		public override void Reconnect ()
		{
			// Clearing the flag lets TimerTick try the login again after the page reloads.
			_HasConnect = false;
			bool result = Connect();
		}

		public override bool Setup (Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode openConnectionMode)
		{
			_Connection = connection;
			return SetupUrl(Url, null);
		}

		private readonly System.Timers.Timer _Timer = new System.Timers.Timer();

		private void TimerTick()
        {
			// Stopping the timer first limits it to one tick per ProcessAction, because the timer
			// would otherwise keep repeating.
			_Timer.Stop();

			if (this._HasConnect)
			{
				return;
			}

			if(!_Connection.Spiceworks.AutoFillLogin)
			{
				return;
			}

			Kernel.UIService.Sleep (250);

			bool cance = false;

		    bool result = false;

			Kernel.UIService.Invoke (() => 
			{
				result = WebBrowserManager.FillAutoLogin(this.WebBrowser, _Connection.Spiceworks, _HasConnect, out cance);
			});

			if (result && _Connection.Spiceworks.AutoSubmit)
			{
				// Enter is sent only when the submit control id matches this value, ignoring case.
				if (this.WebConnection.SubmitControlId.ToUpper () == "WebBrowser_btnSubmit".ToUpper ())
				{
					this.FocusContent ();
					Kernel.SendKeyService.SendEnter ();
				}
			}

			// The out value from FillAutoLogin decides whether later ticks exit early.
			_HasConnect = cance;
		}

        [Outlet]
        WebView wvSpiceworks { get; set; }

	    void ReleaseDesignerOutlets ()
	    {
	        // Disposes the outlet and sets it to null, so a second call does nothing.
	        if (wvSpiceworks != null) 
	        {
	            wvSpiceworks.Dispose ();
	            wvSpiceworks = null;
	        }
	    }
	}
}

/*
 * Drives the login tab of a web browser connection editor. It exposes bindable flags for the
 * storyboard and keeps them in step with the connection model through key-value observers. It also
 * finds login form controls on a live page: the Discover button navigates the embedded WebView,
 * and each finished main-frame load restarts a 500 ms timer. When the timer fires and the page is
 * idle, HtmlDiscoverHelper writes the found submit, user name, password and form ids into
 * ConnectionModel.Web. Custom autofill items are shown in customControlsView and copied back into
 * the model only after the base OK check passes.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WebBrowserConnectionLoginTabViewController")]
	public class WebBrowserConnectionLoginTabViewController : BaseSettingsViewController
	{
		#region Outlets

		[Outlet]
		private WebCustomAutoFillSettingsView customControlsView { get; set; }

		[Outlet]
		private NSTabViewItem htmlControlID { get; set; }

		[Outlet]
		private NSTabView tabsView { get; set; }

		[Outlet]
		private WebKit.WebView webView { get; set; }

		/// <summary>
		/// Disposes each outlet that is still set and clears its reference, so a second call finds
		/// only nulls and disposes nothing twice.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (customControlsView != null)
			{
				customControlsView.Dispose();
				customControlsView = null;
			}

			if (htmlControlID != null)
			{
				htmlControlID.Dispose();
				htmlControlID = null;
			}

			if (tabsView != null)
			{
				tabsView.Dispose();
				tabsView = null;
			}

			if (webView != null)
			{
				webView.Dispose();
				webView = null;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each exported flag below wraps its setter in WillChangeValue/DidChangeValue with the
		/// exported key, so storyboard bindings on that key are told of every assignment.
		/// </summary>
		[Export("checkUserNameAsEmail")]
		public bool CheckUserNameAsEmail
		{
			get { return checkUserNameAsEmail_; }
			set
			{
				WillChangeValue("checkUserNameAsEmail");
				checkUserNameAsEmail_ = value;
				DidChangeValue("checkUserNameAsEmail");
			}
		}

		[Export("enableControl")]
		public bool EnableControl
		{
			get { return enableControl_; }
			set
			{
				WillChangeValue("enableControl");
				enableControl_ = value;
				DidChangeValue("enableControl");
			}
		}

		[Export("isExternal")]
		public bool IsExternal
		{
			get { return isExternal_; }
			set
			{
				WillChangeValue("isExternal");
				isExternal_ = value;
				DidChangeValue("isExternal");
			}
		}

		[Export("showPassword")]
		public bool ShowPassword
		{
			get { return showPassword_; }
			set
			{
				WillChangeValue("showPassword");
				showPassword_ = value;
				DidChangeValue("showPassword");
			}
		}

		[Export("submitControlIds")]
		public string[] SubmitControlIds
		{
			get { return submitControlIds_; }
			set
			{
				WillChangeValue("submitControlIds");
				submitControlIds_ = value;
				DidChangeValue("submitControlIds");
			}
		}

		public new WebBrowserConnectionLoginTabView View => (WebBrowserConnectionLoginTabView)base.View;

		/// <summary>
		/// Starts as true through isProfileDefault_ and is recomputed only when the profile
		/// changes, because that observer is registered with the New option and not Initial.
		/// </summary>
		[Export("isProfileDefault")]
		private bool isProfileDefault
		{
			set
			{
				WillChangeValue("isProfileDefault");
				isProfileDefault_ = value;
				DidChangeValue("isProfileDefault");
			}
			get { return isProfileDefault_; }
		}

		#endregion

		#region Constructors

		public WebBrowserConnectionLoginTabViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebBrowserConnectionLoginTabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the view from the WebBrowserConnectionLoginTabView storyboard in the main bundle.
		/// </summary>
		public WebBrowserConnectionLoginTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ModelsStoryboardNames.WebBrowserConnectionLoginTabView, NSBundle.MainBundle)
		{
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The Initial option runs the handler once at registration, so EnableControl and
			// IsExternal already match the model before any change happens.
			ObservingHandler.StartObserving(ConnectionModel, "DisplayModeValue.Value", NSKeyValueObservingOptions.Initial,
				OnDisplayModePropertyChanged);
			ObservingHandler.StartObserving(ConnectionModel, nameof(Connection.WebBrowserUrl), NSKeyValueObservingOptions.New,
				OnWebBrowserUrlPropertyChanged);
			ObservingHandler.StartObserving(ConnectionModel.Web, "profile", NSKeyValueObservingOptions.New,
				OnProfilePropertyChanged);

			EnableControlChanged();

			// Recomputed after the observers are registered; for example, a display mode equal to
			// ConnectionDisplayMode.External sets IsExternal to true.
			IsExternal = ConnectionModel.DisplayModeValue.Value == (long)ConnectionDisplayMode.External;

			// Debounce for page loads: FinishedLoad restarts this timer, so analysis starts 500 ms
			// after the last main-frame load completes.
			webLoadFinishDelayTimer.Interval = 500;
			webLoadFinishDelayTimer.Elapsed += FinishLoadDelayTimerTick;

			var delegateWebLoad = new WebViewLoadDelegate(webLoadFinishDelayTimer);
			webView.FrameLoadDelegate = delegateWebLoad;

			// Binds the view's autofillItems to the model's item list through this controller,
			// then seeds the view with the current items.
			customControlsView.Bind("autofillItems", this, "View.webBrowserConnectionLoginTabViewController.ConnectionModel.Web.WebConnection.CustomAutoFillHtmlItems", null);
			customControlsView.AddItems(ConnectionModel.Web.WebConnection.CustomAutoFillHtmlItems);

			// In batch edit the tab holding the HTML control ids is removed.
			if (BatchEdit)
			{
				tabsView.Remove(htmlControlID);
			}
		}

		// ReSharper disable once UnusedParameter.Local
		private void OnDisplayModePropertyChanged(string s, NSObject n, NSDictionary d)
		{
			EnableControlChanged();
			IsExternal = ConnectionModel.DisplayModeValue.Value == (long)ConnectionDisplayMode.External;
		}

		[Action("butDefault_clicked:")]
		private void butDefault_clicked(NSObject sender)
		{
			// The desktop profile resets the desktop ids and turns off the e-mail check; any other
			// profile resets only the mobile ids.
			if (ConnectionModel.Web.Profile.Value == (long)WebBrowserHtmlProfile.Desktop)
			{
				ConnectionModel.Web.UserNameControlId = "username";
				ConnectionModel.Web.PasswordControlId = "password";
				CheckUserNameAsEmail = false;
			}
			else
			{
				ConnectionModel.Web.MobileUserNameControlId = "username";
				ConnectionModel.Web.MobilePasswordControlId = "password";
			}
		}

		[Action("butDiscover:")]
		private void butDiscover_clicked(NSObject sender)
		{
			// With no URL there is nothing to load, so discovery never starts; otherwise the
			// analysis begins later through the load delegate and timer.
			if (String.IsNullOrEmpty(ConnectionModel.WebBrowserUrl))
			{
				return;
			}

			webView.Navigate(ConnectionModel.WebBrowserUrl);
		}

		private void OnWebBrowserUrlPropertyChanged(string s, NSObject n, NSDictionary d)
		{
			IsExternal = ConnectionModel.DisplayModeValue.Value == (long)ConnectionDisplayMode.External;
		}

		private void EnableControlChanged()
		{
			// Controls are enabled only outside batch edit and when credentials are not inherited;
			// either condition alone turns them off.
			EnableControl = ConnectionEditMode != ConnectionEditMode.BatchEdit && ConnectionModel.CredentialSourceModeValue.Value != (long)CredentialSourceMode.Inherited;
		}

		private void OnProfilePropertyChanged(string s, NSObject n, NSDictionary d)
		{
			isProfileDefault = ConnectionModel.Web.Profile.Value == (long)WebBrowserHtmlProfile.Desktop;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Copies the edited autofill items into the model only after the base check succeeds;
			// a failed check leaves the model's items as they were.
			ConnectionModel.Web.WebConnection.CustomAutoFillHtmlItems = customControlsView.Items;

			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// The custom controls view is released only if the base release succeeded.
			customControlsView.Release();

			return true;
		}

		#endregion

		#region Events

		/// <summary>
		/// Shared with WebViewLoadDelegate, which restarts it; its Elapsed handler is attached once
		/// in AwakeFromNib.
		/// </summary>
		readonly System.Timers.Timer webLoadFinishDelayTimer = new System.Timers.Timer();
		private bool checkUserNameAsEmail_;
		private bool enableControl_;
		private bool isExternal_;
		private bool showPassword_;
		private string[] submitControlIds_;
		private bool isProfileDefault_ = true;

		private void FinishLoadDelayTimerTick(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopped first so it does not fire again while this tick's work is pending; it is
			// restarted below if the page is still loading.
			webLoadFinishDelayTimer.Stop();

			// System.Timers.Timer raises Elapsed on a thread-pool thread, so the WebView and model
			// work is handed to ThreadManager.Invoke.
			ThreadManager.Invoke(() =>
			{
				// A page still loading is checked again one interval later instead of being
				// analysed half-built.
				if (webView.IsLoading)
				{
					webLoadFinishDelayTimer.Start();
					return;
				}

				// SubmitControlIds is updated whatever the outcome, but the model's form and
				// control ids are overwritten only when Discovered is true.
				var discoverResult = HtmlDiscoverHelper.Discover(webView.MainFrame, ConnectionModel.Connection, null, CheckUserNameAsEmail);
				
				SubmitControlIds = discoverResult.SubmitControlIds;

				if (discoverResult.Discovered)
				{
					ConnectionModel.Web.SubmitControlId = discoverResult.SubmitControlId;
					ConnectionModel.Web.UserNameControlId = discoverResult.UserNameControlId;
					ConnectionModel.Web.PasswordControlId = discoverResult.PasswordControlId;
					ConnectionModel.Web.FormId = discoverResult.FormId;
				}

				if (discoverResult.Discovered)
				{
					Kernel.UIService.ShowMessage(MsgResources.WebPageAnalysisCompletedSuccessfully);
				}
				else
				{
					Kernel.UIService.ShowWarningMessage(MsgResources.WebPageAnalysisCompletedUnableToFindTheHtmlControlsUsernameOrPassword, false);
				}
			}, false, false);
		}

		/// <summary>
		/// Forwards WebView load completions to the shared debounce timer.
		/// </summary>
		private class WebViewLoadDelegate : WebFrameLoadDelegate
		{
			private readonly System.Timers.Timer webLoadFinishDelayTimer;

			public WebViewLoadDelegate(System.Timers.Timer webLoadFinishDelayTimer)
			{
				this.webLoadFinishDelayTimer = webLoadFinishDelayTimer;
			}

			public override void FinishedLoad(WebKit.WebView sender, WebFrame forFrame)
			{
				// Loads of frames outside the main frame and its children are ignored.
				if (!sender.MainFrame.IsSameWebFrameOrChild(forFrame))
				{
					return;
				}

				// Stop then Start resets the interval, so a burst of frame loads yields a single
				// analysis after the last one.
				webLoadFinishDelayTimer.Stop();
				webLoadFinishDelayTimer.Start();
			}
		}

		#endregion
	}
}

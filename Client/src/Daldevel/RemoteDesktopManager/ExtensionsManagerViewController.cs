/*
 * Shows whether the Safari, Chrome, Firefox and Opera extensions are installed and current, and
 * lets the user start installing each one. AwakeFromNib sets up the dialog, then, when online,
 * fetches each add-on URL and works out each browser's state. Each Update…ExtensionState method
 * reads status and installed version from BrowserExtensionManager, and ApplyStatus turns them into
 * text on a view model exposed to bindings through an exported key. A file-system event stream on
 * the Safari extensions folder calls the matching update again when files change, and Release
 * tears that stream down.
 */
using System;
using AppKit;
using CoreServices;
using Foundation;
using iTunesLibrary;
using ObjCRuntime;
using WebKit;
using Daldevel.RemoteDesktopManager.Properties;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using CoreFoundation;
using Daldevel.RemoteDesktopManager.Clients.Macintosh;
using Daldevel.RemoteDesktopManager.Helpers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	#region ExtensionManager
	public partial class ExtensionsManagerViewController : BaseViewController
    {
        /// <summary>
        /// Created only in AwakeFromNib on the online path, so it stays null when offline; Release
        /// stops and disposes it.
        /// </summary>
        FSEventStream _safariEventStream = null;

        /// <summary>
        /// True only when online and all four add-on URLs are non-empty; InstallAddOn uses it to
        /// choose between opening the direct URL and the extension web menu.
        /// </summary>
        bool _canInstallMultipleExtension = true;

		/// <summary>
		/// Filled only on the online path of AwakeFromNib; they stay null when offline.
		/// </summary>
		string _safariAddOnUrl;
		string _chromeAddOnUrl;
		string _firefoxAddOnUrl;
		string _operaAddOnUrl;

		/// <summary>
		/// Directory parts of each browser's extension path, matched as substrings against event
		/// paths in ExpectedFolderHandler; set only when online.
		/// </summary>
		string _safariAddOnFullPath;
		string _chromeAddOnFullPath;
		string _firefoxAddOnFullPath;
		string _operaAddOnFullPath;

		/// <summary>
		/// Each view model holds the two labels one browser row binds to; the matching
		/// Update…ExtensionState method rewrites currentVersion.
		/// </summary>
		ExtensionViewModel _safariViewModel = new ExtensionViewModel();
		ExtensionViewModel _chromeViewModel = new ExtensionViewModel();
		ExtensionViewModel _firefoxViewModel = new ExtensionViewModel();
		ExtensionViewModel _operaViewModel = new ExtensionViewModel();

		/// <summary>
		/// Last status and installed version read for each browser, overwritten on every update.
		/// </summary>
		ExtensionStatus _extensionStatusSafari;
		ExtensionStatus _extensionStatusChrome;
		ExtensionStatus _extensionStatusFirefox;
		ExtensionStatus _extensionStatusOpera;

		Version _safariVersionInstalled;
		Version _chromeVersionInstalled;
		Version _firefoxVersionInstalled;
		Version _operaVersionInstalled;

		#region Constructors

		public ExtensionsManagerViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ExtensionsManagerViewController(NSCoder coder) : base(coder)
		{
		}

		public ExtensionsManagerViewController() : base("", NSBundle.MainBundle)
		{
		}
		#endregion

        public new ExtensionsManagerView View
        {
            get { return (ExtensionsManagerView)base.View; }
        }

        /// <summary>
        /// Exported so bindings can reach the view model by key; the getter rebuilds the model if
        /// the field is ever set to null.
        /// </summary>
        [Export("chrome")]
        ExtensionViewModel Chrome
        {
            get
            {
                if (_chromeViewModel == null)
                    _chromeViewModel = new ExtensionViewModel();
                return _chromeViewModel;
            }
        }

        [Export("firefox")]
        ExtensionViewModel Firefox
        {
            get
            {
                if (_firefoxViewModel == null)
                    _firefoxViewModel = new ExtensionViewModel();
                return _firefoxViewModel;
            }
        }

        [Export("opera")]
        ExtensionViewModel Opera
        {
            get
            {
                if (_operaViewModel == null)
                    _operaViewModel = new ExtensionViewModel();
                return _operaViewModel;
            }
        }

        [Export("safari")]
        ExtensionViewModel Safari
        {
            get
            {
                if (_safariViewModel == null)
                    _safariViewModel = new ExtensionViewModel();
                return _safariViewModel;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // When hosted in a dialog, OK becomes a Close button and Cancel is hidden, because
            // this screen has nothing to confirm or cancel.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            hvHeaderView.Image = ImageResources.RibbonExtensionManagerLarge;
            hvHeaderView.Title = UIResources.FrmExtensionsManager_WizardTitle;

            wlChromeHowToInstall.NavigateUrl = BrowserExtensionManager.ChromeHelpUrl;
            wlFirefoxHowToInstall.NavigateUrl = BrowserExtensionManager.FirefoxHelpUrl;
            wlOperaHowToInstall.NavigateUrl = BrowserExtensionManager.OperaHelpUrl;

            // Offline: current states are still shown, but URLs, watched paths, the event stream
            // and the latest-version labels are skipped, and install buttons fall back to the web
            // menu.
            if (!NetworkHelper.IsInternetConnected)
            {
				_canInstallMultipleExtension = false;
                UpdateBrowserStates();
                return;
            }

            _safariAddOnUrl = BrowserExtensionManager.GetExternalAddOnUrl(BrowserExtensionManager.SafariExtensionName);
            _chromeAddOnUrl = BrowserExtensionManager.GetExternalAddOnUrl(BrowserExtensionManager.ChromeExtensionName);
            _firefoxAddOnUrl = BrowserExtensionManager.GetExternalAddOnUrl(BrowserExtensionManager.FirefoxExtensionName);
            _operaAddOnUrl = BrowserExtensionManager.GetExternalAddOnUrl(BrowserExtensionManager.OperaExtensionName);

			// One missing URL is enough to send every install button to the web menu instead of
			// its own URL.
			_canInstallMultipleExtension = !string.IsNullOrEmpty(_safariAddOnUrl) && !string.IsNullOrEmpty(_chromeAddOnUrl) && !string.IsNullOrEmpty(_firefoxAddOnUrl) && !string.IsNullOrEmpty(_operaAddOnUrl);

			// Runs before the watched paths are set, because the update methods do not use them.
			UpdateBrowserStates();

            // GetDirectoryName drops the last path segment, so "/a/b/ext.file" becomes "/a/b"; any
            // event path under that folder then matches.
            _safariAddOnFullPath = System.IO.Path.GetDirectoryName(BrowserExtensionManager.SafariExtensionFullPath);
            _chromeAddOnFullPath = System.IO.Path.GetDirectoryName(BrowserExtensionManager.ChromeExtensionFullPath);
            _firefoxAddOnFullPath = System.IO.Path.GetDirectoryName(BrowserExtensionManager.FirefoxExtensionDefaultPath);
            _operaAddOnFullPath = System.IO.Path.GetDirectoryName(BrowserExtensionManager.OperaExtensionFullPath);

            // The tilde is expanded to the home folder because the event stream is given a literal
            // path.
            var safariAddonPath = "~/Library/Safari/Extensions".ToNSString().ExpandTildeInPath().ToString();

            // The 3-second latency lets FSEvents group changes made within that window into one
            // callback.
            _safariEventStream = new FSEventStream(new[] { safariAddonPath }, TimeSpan.FromSeconds(3), FSEventStreamCreateFlags.None);
            _safariEventStream.Events += ExpectedFolderHandler;
            // Scheduled on the current run loop before Start, so ExpectedFolderHandler runs on
            // that run loop.
            _safariEventStream.ScheduleWithRunLoop(CFRunLoop.Current, CFRunLoop.ModeDefault);
            var result = _safariEventStream.Start();

			// If GetLastExtensionVersion returns null, ?. yields null and concatenation treats it
			// as empty, so the label ends in ": " with no version.
			_safariViewModel.latestVersion = UIResources.lblLatest + ": " + BrowserExtensionManager.GetLastExtensionVersion("1")?.ToString();
			_chromeViewModel.latestVersion = UIResources.lblLatest + ": " + BrowserExtensionManager.GetLastExtensionVersion("2")?.ToString();
			_firefoxViewModel.latestVersion = UIResources.lblLatest + ": " + BrowserExtensionManager.GetLastExtensionVersion("3")?.ToString();
			_operaViewModel.latestVersion = UIResources.lblLatest + ": " + BrowserExtensionManager.GetLastExtensionVersion("4")?.ToString();
        }

		/// <summary>
		/// Key-value observable pair of strings; the exported names are the keys the bindings
		/// observe.
		/// </summary>
		class ExtensionViewModel : NSObject
		{
			string _currentVersion;
			[Export("currentVersion")]
			public string currentVersion
			{
				get
				{
					return (_currentVersion);
				}
				set
				{
					// Will/DidChangeValue bracket the assignment so observers are notified and the
					// bound label refreshes.
					WillChangeValue("currentVersion");
					_currentVersion = value;
					DidChangeValue("currentVersion");
				}
			}

			string _latestVersion;
			[Export("latestVersion")]
			public string latestVersion
			{
				get
				{
					return (_latestVersion);
				}
				set
				{
					WillChangeValue("latestVersion");
					_latestVersion = value;
					DidChangeValue("latestVersion");
				}
			}
		}

        /// <summary>
        /// The branches run in order and the first folder contained in the path wins, so each event
        /// triggers at most one update; a batch of several events can run the same update more than
        /// once. Empty paths are skipped.
        /// </summary>
        void ExpectedFolderHandler(object sender, FSEventStreamEventsArgs e)
        {
			foreach (var t in e.Events)
			{

				if (string.IsNullOrEmpty(t.Path))
				{
					continue;
				}

				if (t.Path.Contains(_safariAddOnFullPath))
				{
					UpdateSafariExtensionState();
				}
				else if (t.Path.Contains(_chromeAddOnFullPath))
				{
                    UpdateChromeExtensionState();
				}
				else if (t.Path.Contains(_firefoxAddOnFullPath))
				{
                    UpdateFirefoxExtensionState();
				}
				else if (t.Path.Contains(_operaAddOnFullPath))
				{
                    UpdateOperaExtensionState();
				}
			}
        }

        /// <summary>
        /// Teardown runs only after base.Release succeeds. The stream is stopped before
        /// unsubscribing, then invalidated and disposed; setting it to null makes a second call
        /// skip this block.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (_safariEventStream != null)
            {
                _safariEventStream.Stop();
                _safariEventStream.Events -= ExpectedFolderHandler;
                _safariEventStream.Invalidate();
                _safariEventStream.Dispose();
                _safariEventStream = null;
            }

            return true;
        }

		/// <summary>
		/// With a full URL set, the add-on page opens through the system handler; otherwise the
		/// tracked web menu opens, so a null url (offline) is never passed to Process.Start.
		/// </summary>
		void InstallAddOn(String url)
		{
			if (_canInstallMultipleExtension)
			{
				System.Diagnostics.Process.Start(url);
			}
			else
			{
                TrackingManager.OpenUrl(BrowserExtensionManager.BrowserExtensionWebMenu, TrackingManager.CampaignSessionAddOnManager);
			}
		}

		void UpdateChromeExtensionState()
		{
			_extensionStatusChrome = BrowserExtensionManager.ChromePluginState();
			_chromeVersionInstalled = BrowserExtensionManager.GetChromeExtensionVersionInstalled();

			ApplyStatus(_extensionStatusChrome, _chromeViewModel, _chromeVersionInstalled);
		}

		/// <summary>
		/// Refreshes all four rows in turn; each call only writes its own browser's fields.
		/// </summary>
		void UpdateBrowserStates()
		{
            UpdateSafariExtensionState();
            UpdateChromeExtensionState();
            UpdateFirefoxExtensionState();
            UpdateOperaExtensionState();
		}

		void UpdateFirefoxExtensionState()
		{
			_extensionStatusFirefox = BrowserExtensionManager.FirefoxPluginState();
			_firefoxVersionInstalled = BrowserExtensionManager.GetFirefoxExtensionVersionInstalled();

			ApplyStatus(_extensionStatusFirefox, _firefoxViewModel, _firefoxVersionInstalled);
		}

		void UpdateOperaExtensionState()
		{
			_extensionStatusOpera = BrowserExtensionManager.OperaPluginState();
			_operaVersionInstalled = BrowserExtensionManager.GetOperaExtensionVersionInstalled();

			ApplyStatus(_extensionStatusOpera, _operaViewModel, _operaVersionInstalled);
		}

		void UpdateSafariExtensionState()
		{
			_extensionStatusSafari = BrowserExtensionManager.SafariPluginState();
            _safariVersionInstalled = BrowserExtensionManager.GetSafariExtensionVersionInstalled();

			ApplyStatus(_extensionStatusSafari, _safariViewModel, _safariVersionInstalled);
		}

        /// <summary>
        /// Maps a status to the row text. Out of date with a known version gives vXIsOutOfDate
        /// filled with that version, for example 1.2.0; out of date with no version reads as not
        /// installed. Installed with no version shows IsInstalled. Any other status leaves
        /// currentVersion unchanged.
        /// </summary>
        void ApplyStatus(ExtensionStatus status, ExtensionViewModel viewModel, Version versionInstalled)
        {
            switch (status)
            {
                case ExtensionStatus.NotInstalled:
                    viewModel.currentVersion = UIResources.lblNotInstalled;
                    break;
                case ExtensionStatus.OutOfDate:
                    if (versionInstalled != null)
                    {
                        viewModel.currentVersion = string.Format(MsgResources.vXIsOutOfDate, versionInstalled);
                    }
                    else
                    {
                        viewModel.currentVersion = UIResources.lblNotInstalled;
                    }
                    break;
                case ExtensionStatus.Installed:
                    if (versionInstalled != null)
                    {
                        viewModel.currentVersion = string.Format(MsgResources.vXIsUpToDate, versionInstalled);
                    }
                    else
                    {
                        viewModel.currentVersion = MsgResources.IsInstalled;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each install button passes its browser's URL; InstallAddOn decides whether that URL is
        /// used.
        /// </summary>
        partial void butChromeInstallClick(NSObject sender)
        {
            InstallAddOn(_chromeAddOnUrl);
        }

        partial void butFirefoxInstallClick(NSObject sender)
        {
            InstallAddOn(_firefoxAddOnUrl);
        }

        partial void butOperaInstallClick(NSObject sender)
        {
            InstallAddOn(_operaAddOnUrl);
        }

        partial void butSafariInstallClick(NSObject sender)
        {
            InstallAddOn(_safariAddOnUrl);
        }
	}
	#endregion
}

/*
 * Application delegate for the macOS client, driving launch, Apple events, update feeds,
 * notifications and shutdown. Launch runs in two steps: WillFinishLaunching sets up the updater
 * feed, the URL handler and notification clicks, then DidFinishLaunching builds the menu bar, runs
 * both application init phases, shows the main window and sets _allPhasesInitialized. That flag
 * lets ApplicationShouldTerminateAfterLastWindowClosed follow the close-button option only once
 * startup is complete. WillTerminate saves options and releases managers, and the Objective-C
 * selectors exported here are bound to Apple events, the update framework and the menu.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using DPExceptionWindow;
using RemoteDesktopManager.Business.Client.Utils;
using Daldevel.RemoteDesktopManager;
using Client.Scripting;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Data.DataSources;
using Daldevel.RemoteDesktopManager.Native.MacOS.Utils;
using System.Text;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Commands;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Localization;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Forms.UserControls.ToolBar.TimeTracking;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.Sparkle;

namespace RemoteDesktopManager
{
	// The name AppDelegate is referenced in the MainWindow.xib file.
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		private const string EmptyAppleEventParameter = "----";

		/// <summary>
		/// Packs the four '-' characters big-endian into one uint ('-' is 0x2D, giving 0x2D2D2D2D),
		/// the key HandleURLEvent reads from each Apple event.
		/// </summary>
		readonly uint _urlEventParameter;
		/// <summary>
		/// Set only at the very end of DidFinishLaunching, after the main window has been shown and
		/// its startup state applied.
		/// </summary>
		bool _allPhasesInitialized;


		public AppDelegate()
		{
			//_urlEventParameter is the four-character code of keyDirectObject, '----'
			_urlEventParameter = ('-' << 24 | '-' << 16 | '-' << 8 | '-');
		}

		private string[] _arguments;

		public string[] Arguments { get => _arguments; set =>  _arguments = value; }

		// == FORM OVERRIDES ==============================================================================================================
		public override bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows)
		{
			// Only in "hide main window" mode does a Dock click bring back a hidden main window;
			// returning true keeps AppKit's default reopen handling too.
			if (OptionManager.Options.MainWindowCloseButtonBehavior == MainWindowCloseButtonBehavior.HideMainWindow)
			{
				if (GlobalManager.MainForm is NSWindowController a && a.Window != null)
				{
					if (!a.Window.IsVisible)
					{
						a.Window.OrderFront(this);
					}
				}
			}
			return true;
		}

		public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
		{
			// Before startup finishes this returns false, so closing every window during launch
			// never quits the app.
			if (_allPhasesInitialized)
			{
				return OptionManager.Options.MainWindowCloseButtonBehavior == MainWindowCloseButtonBehavior.ExitApplication;
			}
			return false;
		}

		// == EVENTS ======================================================================================================================
		public override void DidFinishLaunching(NSNotification notification)
		{
			// Analytics, the menu bar and the crash reporter come up before either init phase, so
			// phase failures can still be reported.
			InitializeLaunch();

			NSAppleEventManager.SharedAppleEventManager.SetEventHandler(this, new Selector("handleQuitEvent:withReplyEvent:"), AEEventClass.AppleEvent, AEEventID.QuitApplication);
			// A non-null result from phase one triggers an application shutdown.
			if (ApplicationService.InitializePhaseOne(_arguments) != null)
			{
				Daldevel.RemoteDesktopManager.Services.Application.Shutdown();
			}

			ApplicationService.InitializePhaseTwo(_arguments);


			// MainForm can still be null here, so each use below is guarded.
			if (GlobalManager.MainForm != null)
			{
				GlobalManager.MainForm.ResetFirstLoadedConnections();
			}
			GlobalManager.AllPhasesInitialized = true;

			// Need to do final init on the main form because the main windows "show" but doesn't resize it after the first connection has been loaded
			// when using "bigSur" migration
			if (GlobalManager.MainForm != null)
			{
				var mainW = ((NSWindowController) ((IFormMac)GlobalManager.MainForm).ToForm()).Window;

				mainW.MakeKeyAndOrderFront(this);

				GlobalManager.MainForm.FinalizeLoading();

				// FullScreen only fills the visible screen frame, keeping the menu bar and Dock,
				// while FullScreenProportional switches to native macOS full screen; other states
				// leave the frame as it is.
				switch (OptionManager.Options.StartupFormState)
				{
					case StartupFormState.FullScreen:
						mainW.SetFrame(NSScreen.MainScreen.VisibleFrame, true, true);
						break;
					case StartupFormState.FullScreenProportional:
						mainW.ToggleFullScreen(this);
						break;
				}
			}
			_allPhasesInitialized = true;
		}

		public override void WillFinishLaunching(NSNotification notification)
		{
			// Snapshots these two options at launch into the "Initial" fields on
			// ApplicationManager.
			ApplicationManager.InitialHttpBrowserLinkerPort = OptionManager.Options.HttpBrowserLinkerRDMPort;
			ApplicationManager.InitialSupportsAutomaticGraphicsSwitching = OptionManager.Options.SupportsAutomaticGraphicsSwitching;

			bool isBeta;

			// Either flag forces the beta feed; otherwise the beta feed is used only when the
			// update type option is Beta.
			if (OptionService.CheckForUpdateIncludeBeta || RegistrationService.IsBeta)
			{
				isBeta = true;
			}
			else
			{
				isBeta = OptionService.CheckForUpdateType == AutoUpdateType.Beta;
			}

			var isBetaUpdate = isBeta;

			SUUpdater.SharedUpdater.FeedURL = new NSUrl(isBetaUpdate ? ApplicationManager.Descriptor.UpdateFeedBetaUrl : ApplicationManager.Descriptor.UpdateFeedUrl);
			// Makes this object the updater delegate so UpdaterDidFinishLoadingAppCast receives
			// each loaded appcast.
			SUUpdater.SharedUpdater.SetDelegate(this);

			// When another process with the same bundle identifier is running, this one becomes an
			// accessory app, with no Dock icon and no menu bar of its own.
			if (NSRunningApplication.GetRunningApplications(NSBundle.MainBundle.BundleIdentifier).Length > 1)
			{
				NSApplication.SharedApplication.ActivationPolicy = NSApplicationActivationPolicy.Accessory;
			}

			NSAppleEventManager.SharedAppleEventManager.SetEventHandler(this,
			                                                            new Selector("handleURLEvent:withReplyEvent:"),
			                                                            AEEventClass.Internet,
			                                                            AEEventID.GetUrl);

			// Add NSUserNotification notification with id as UserInfo to be able to retrieve the notification and handle the system notification click
			NSUserNotificationCenter.DefaultUserNotificationCenter.ShouldPresentNotification += (s, c) => true;
			NSUserNotificationCenter.DefaultUserNotificationCenter.DidActivateNotification += HandleDidActivateNotification;
		}

		/// <summary>
		/// Only a notification whose UserInfo holds an NSNumber under "NotificationActionKey" is
		/// acted on; that number is cast straight to NotificationAction, and other notifications
		/// are ignored.
		/// </summary>
		void HandleDidActivateNotification(object sender, UNCDidActivateNotificationEventArgs e)
		{
			if (e != null && e.Notification != null && e.Notification.UserInfo != null && e.Notification.UserInfo.ContainsKey(new NSString("NotificationActionKey")))
			{
				if (e.Notification.UserInfo.ValueForKey(new NSString("NotificationActionKey")) is NSNumber action)
				{
					TrayNotifierService.ExecuteNotificationAction((NotificationAction)action.Int32Value);
				}
			}
		}

		public override void WillTerminate(NSNotification notification)
		{
			// Any failure while saving or disposing is only logged at debug level, and the finally
			// block still disables the native crash reporter.
			try
			{
				if (OptionManager.Options.ClearQuickConnectOnExit)
				{
					OptionManager.Options.QuickConnect.Clear();
				}

				OptionManager.SaveAllOptions();
				HttpBrowserLinkerManager.Stop();
				ApplicationManager.Dispose();
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
			}
			finally
			{
				global::Client.NativeCrashReporter.Disable();
			}
			
		}

		[Export("updater:didFinishLoadingAppcast:")]
		void UpdaterDidFinishLoadingAppCast(SUUpdater updater, SUAppcast appCast)
		{
			var downloadLinkUrl = "https://downloads.example/updates/{0}_{1}_macOS.walle&keepThis=true";

			foreach (var item in appCast.Items)
			{
				// Fills in a download URL only for items that have none. For example, application
				// name "App.app" and version "1.2" give the pair "App" and "1.2" in the template.
				if (item.FileURL == null || String.IsNullOrEmpty(item.FileURL.ToString()))
				{
					// Build Url, app_version_platform.walle&keepThis=true
					var applicationName = ApplicationManager.ApplicationName.Replace(".dmg", string.Empty).Replace(".app", String.Empty);
					item.FileURL = new NSUrl(String.Format(downloadLinkUrl, applicationName, item.VersionString));
				}
			}
		}
		// == PRIVATE METHODS =============================================================================================================

		private void InitializeLaunch()
		{
			AnalyticsManager.Initialize();
			AnalyticsManager.AddApplicationStartEvent();
			InitializeWindowMenu();
			global::Client.NativeCrashReporter.Enable();
		}

		/// <summary>
		/// Reports each language in LocalizationManager that has no bundle localization for its
		/// culture or for any parent culture.
		/// </summary>
		private void VerifyMissingLocalizations()
		{
			var bundleLocalizations = NSBundle.MainBundle.Localizations.Select(ConvertIetfLanguageTagToCountryCode);

			var message = new StringBuilder();
			message.AppendLine("The following languages have no localization in the application bundle:");

			bool hasMissingLocalization = false;

			foreach (var languageInfo in LocalizationManager.LanguageInfos)
			{
				var culture = CultureInfo.GetCultureInfo(languageInfo.CultureName);
				var isMissing = true;

				// Walks up the culture chain, so "fr-CA" checks "fr-CA" and then "fr", stopping at
				// the invariant culture, whose name is empty.
				do
				{
					if (bundleLocalizations.Any(l => l == culture.Name))
					{
						isMissing = false;
						break;
					}

					culture = culture.Parent;
				}
				while (!string.IsNullOrEmpty(culture.Name));

				if (isMissing)
				{
					hasMissingLocalization = true;
					message.AppendLine(languageInfo.Text + " (" + languageInfo.CultureName + ")");
				}
			}

			if (hasMissingLocalization)
			{
				UIService.ShowMessage(message.ToString());
			}
		}

		/// <summary>
		/// Maps bundle names to .NET culture names: "zh-Hans" becomes "zh-CN" and "pt_BR" becomes
		/// "pt-BR".
		/// </summary>
		private string ConvertIetfLanguageTagToCountryCode(string customCultureName)
		{
			if (customCultureName == "zh-Hans")
			{
				return "zh-CN";
			}

			return customCultureName.Replace('_', '-');
		}

		#region NSAppleEvents

		[Export("handleURLEvent:withReplyEvent:")]
		void HandleURLEvent(NSAppleEventDescriptor evt, NSAppleEventDescriptor returnEvent)
		{
			string urlStr = evt.DescriptorForKeyword(_urlEventParameter).StringValue;

			// The prefix check ignores case, and URLs with any other scheme are dropped.
			if (urlStr.StartsWith(CustomExtensionManager.ExtensionProtocol, true, CultureInfo.InvariantCulture))
			{
				var id = ConsoleManager.ProcessArguments(new[] { urlStr });
				// The URL is queued as a command-line argument, and AutoOpenManager runs right
				// away only when the main form is ready.
				if (GlobalManager.MainFormReady)
				{
					AutoOpenManager.Process();
				}
			}
		}

		[Export("handleQuitEvent:withReplyEvent:")]
		void HandleQuitEvent(NSAppleEventDescriptor evt, NSAppleEventDescriptor returnEvent)
		{
			// Registered in DidFinishLaunching, so a system Quit request goes through the
			// application's own exit path.
			ActionManager.ExitApplication(true);
		}

		#endregion


		#region NSMenu

		[Export("collect")]
		void TerminateManagedThreads()
		{
			// Bound to the "collect" selector and forces a full collection of every generation.
			GC.Collect(GC.MaxGeneration);
		}
		#endregion

		#region Menu Bar

		private void InitializeWindowMenu()
		{
			// AppKit always treats the first top-level item as the application menu, so that item
			// is a placeholder here.
			var menu = new NSMenu("appName");

			var appMenuItem = menu.AddItem("Application Name", null, string.Empty);
			var appMenu = new NSMenu("Application Name");

			menu.SetSubmenu(appMenu, appMenuItem);

			appMenuItem = menu.AddItem(UIResources.mnuEdit, null, string.Empty);
			appMenu = new NSMenu(UIResources.mnuEdit);

			var undo = appMenu.AddItem(UIResources.mnuUndo, new Selector("undo:"), "z");
			// The uppercase "Z" key equivalent means Shift+Command+Z.
			var redo = appMenu.AddItem(UIResources.mnuRedo, new Selector("redo:"), "Z");

			appMenu.AddItem(NSMenuItem.SeparatorItem);

			var cut = appMenu.AddItem(UIResources.mnuCut, new Selector("cut:"), "x");
			var copy = appMenu.AddItem(UIResources.mnuCopy, new Selector("copy:"), "c");
			var paste = appMenu.AddItem(UIResources.mnuPaste, new Selector("paste:"), "v");
			// Move uses the same paste: action with Command+Option+V, and because it is Alternate
			// it takes Paste's place while Option is held.
			var move = appMenu.AddItem(UIResources.mnuMove, new Selector("paste:"), "v");
			move.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask;
			move.Alternate = true;
            appMenu.AddItem(UIResources.mnuPasteAndMatchStyle, new Selector("pasteAndMatchStyle:"), "v").KeyEquivalentModifierMask =
                NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask;

			var delete = appMenu.AddItem(UIResources.butDelete, new Selector("delete:"), "d");
			var selectAll = appMenu.AddItem(UIResources.mnuSelectAllWithoutAmpersand, new Selector("selectAll:"), "a");

			menu.SetSubmenu(appMenu, appMenuItem);
			NSApplication.SharedApplication.MainMenu = menu;
		}

		#endregion



	}
}

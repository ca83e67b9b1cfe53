/*
 * Acts as the macOS application delegate that drives startup, Apple event handling, update feed
 * selection, notifications and shutdown. AppKit calls WillFinishLaunching first, which copies
 * option values, points the updater at a feed and registers the URL event handler.
 * DidFinishLaunching then sets up analytics, the menu and crash reporting, registers the quit
 * handler, runs the two kernel initialization phases and shows the main window in its configured
 * state. The _ApplicationIsInitialized flag is set only at the end of DidFinishLaunching, so the
 * app stays alive if windows close during startup. WillTerminate saves options and releases
 * managers before turning off the crash reporter that was enabled at launch.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Foundation;
using AppKit;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Sparkle;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Metadata;

namespace RemoteDesktopManager
{
	[Register ("AppDelegate")]
	public partial class AppDelegate : NSApplicationDelegate
	{
		const string Reset = "----";
		/// <summary>
		/// Four-character Apple event keyword, built once from an embedded string, used to pull the
		/// URL parameter out of incoming GetUrl events.
		/// </summary>
		readonly uint keyEventClass;
		/// <summary>
		/// Stays false until DidFinishLaunching completes; until then, closing the last window
		/// never terminates the app.
		/// </summary>
		bool _ApplicationIsInitialized;

        /// <summary>
        /// Filtered command-line arguments, set by Main before launch and passed to both
        /// initialization phases.
        /// </summary>
        public string[] Arguments { get; set; }

        public AppDelegate()
		{
			string keyword = EmbeddedStrings.ReadString(417);
			// Packs the first four characters big-endian into one code, with the first character
			// in the top byte: characters with codes 0x41, 0x42, 0x43 and 0x44 give 0x41424344.
			// The string needs at least four characters or indexing throws.
			keyEventClass = (uint)(keyword[0] << 24 | keyword[1] << 16 | keyword[2] << 8 | keyword[3]);
		}

		public override bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows)
		{
		    // When the close button is set to minimize to tray, clicking the Dock icon brings a
		    // hidden main window back to the front; in every case the method reports that the
		    // reopen was handled.
		    if (OptionManager.Options.MainWindowCloseButtonBehavior == MainWindowCloseButtonBehavior.MinimizeToTray && UIManager.FrmMain is NSWindowController frmMain && frmMain.Window is not null)
		    {
		        if (!frmMain.Window.IsVisible)
		        {
		            frmMain.Window.OrderFront(this);
		        }
		    }

			return true;
		}

		public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
		{
		    if (_ApplicationIsInitialized)
		    {
			    // After startup, the app quits with its last window only when the close button is
			    // configured to exit.
			    return OptionManager.Options.MainWindowCloseButtonBehavior == MainWindowCloseButtonBehavior.ExitApplication;
		    }

		    return false;

		}

		public override void DidFinishLaunching(NSNotification notification)
		{
			// Analytics, the main menu and crash reporting are set up before the kernel
			// initialization phases run.
			SetupInitialUIConfiguration();

			// Prepare to receive AppleEvents
		    NSAppleEventManager.SharedAppleEventManager.SetEventHandler(this, new Selector(EmbeddedStrings.ReadString(1)), AEEventClass.AppleEvent, AEEventID.QuitApplication);

            #region Initialize
            // A non-null result from phase one requests an application shutdown.
            if (Daldevel.RemoteDesktopManager.Kernel.ApplicationService.InitializePhaseOne(Arguments) != null)
            {
                Application.Shutdown();
            }

            Daldevel.RemoteDesktopManager.Kernel.ApplicationService.InitializePhaseTwo(Arguments);

            // Connections loaded on first start are reset before AllPhasesInitialized is raised.
            if (Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain != null)
            {
                Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain.ResetFirstLoadedConnections();
            }

            Daldevel.RemoteDesktopManager.Managers.UIManager.AllPhasesInitialized = true;

            if (Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain != null)
            {
                // The main form is reached through IFormMac.ToForm, which must yield an
                // NSWindowController here or the cast throws.
                NSWindow window = ((NSWindowController)((IFormMac)Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain).ToForm()).Window;

                window.MakeKeyAndOrderFront(this);

                Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain.FinalizeLoading();

                // Maximized fills the main screen's visible frame, which excludes the menu bar and
                // Dock; Fullscreen enters native full screen; any other state keeps the window's
                // current frame.
                switch (OptionManager.Options.StartupFormState)
                {
                    case StartupFormState.Maximized:
                        {
                            window.SetFrame(NSScreen.MainScreen.VisibleFrame, true, true);
                            break;
                        }
                    case StartupFormState.Fullscreen:
                        {
                            window.ToggleFullScreen(this);
                            break;
                        }
                }
            }
            #endregion
           
		    // Set last, so ApplicationShouldTerminateAfterLastWindowClosed honors the close
		    // behavior option only once startup is complete.
		    _ApplicationIsInitialized = true;
        }

        public override void WillFinishLaunching(NSNotification notification)
		{
			// AppKit calls this before DidFinishLaunching. The listener port and graphics
			// switching flag are captured from the options as startup values.
			ApplicationManager.InitialHttpBrowserLinkerPort = OptionManager.Options.HttpBrowserLinkerRDMPort;
			ApplicationManager.InitialSupportsAutomaticGraphicsSwitching = OptionManager.Options.SupportsAutomaticGraphicsSwitching;

			// The beta feed is used if any condition holds. For example, with beta updates and
			// beta registration both off, an update type of ZAlwaysUpdate alone still selects the
			// beta feed.
			bool betaVersion = OptionService.CheckForUpdateIncludeBeta || RegistrationService.IsBeta || ( OptionService.CheckForUpdateType == AutoUpdateType.ZAlwaysUpdate );

			SUUpdater.SharedUpdater.FeedURL = new NSUrl( betaVersion ? Daldevel.RemoteDesktopManager.Managers.ApplicationManager.Descriptor.UpdateFeedBetaUrl : Daldevel.RemoteDesktopManager.Managers.ApplicationManager.Descriptor.UpdateFeedUrl );
			SUUpdater.SharedUpdater.SetDelegate( this );

            //Checking if there's more than 1 instance of Remote Desktop Manager
            if (NSRunningApplication.GetRunningApplications(NSBundle.MainBundle.BundleIdentifier).Length > 1)
                NSApplication.SharedApplication.ActivationPolicy = NSApplicationActivationPolicy.Accessory;
			
			// Prepare to receive AppleEvents
			NSAppleEventManager.SharedAppleEventManager.SetEventHandler(this, new Selector(EmbeddedStrings.ReadString(64)), AEEventClass.Internet, AEEventID.GetUrl);

			// OnShouldPresentNotification always answers true, so user notifications show even
			// while the app is frontmost; activated notifications are routed to
			// OnDidActivateNotification.
			NSUserNotificationCenter center = NSUserNotificationCenter.DefaultUserNotificationCenter;
			center.ShouldPresentNotification = center.ShouldPresentNotification + this.OnShouldPresentNotification;
			NSUserNotificationCenter.DefaultUserNotificationCenter.DidActivateNotification += this.OnDidActivateNotification;
		}

	    /// <summary>
		/// Handles AppleEvents (UI hooks into the Apple operating system).
		/// </summary>
		/// <param name="eventDescriptor">Event descriptor.</param>
		/// <param name="replyEvent">Reply event.</param>
		[Export("handleURLEvent:withReplyEvent:")]
		void OnHandleUrlEvent(NSAppleEventDescriptor eventDescriptor, NSAppleEventDescriptor replyEvent)
		{
			// Reads the event parameter stored under keyEventClass as a string.
			string url = eventDescriptor.DescriptorForKeyword(keyEventClass).StringValue;

			// Only URLs starting with an embedded prefix, compared case-insensitively with the
			// invariant culture, are handled; others are ignored.
			if (url.StartsWith(EmbeddedStrings.ReadString(215), true, System.Globalization.CultureInfo.InvariantCulture))
			{
				// The URL goes through the same processing as a single command-line argument.
				int? number = ConsoleManager.ProcessArguments(new [] { url });

				// Auto-open processing is triggered here only when the main form is ready.
				if (UIManager.MainFormReady)
				{
                    AutoOpenManager.Process();
				}
			}
		}

		[Export("handleQuitEvent:withReplyEvent:")]
		void OnHandleQuitEvent( NSAppleEventDescriptor eventDescriptor, NSAppleEventDescriptor replyEvent )
		{
			// A quit Apple event exits through the application's own exit path rather than by
			// terminating AppKit directly.
			ActionManager.ExitApplication(true);
		}

		public override void WillTerminate(NSNotification notification)
		{
		    try
		    {
		        // Quick connect entries are cleared before SaveAllOptions, so the emptied list is
		        // what gets saved.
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
		        // A failure in any shutdown step is logged, and the steps after it are skipped.
		        Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug(ex, false, true);
            }
		    finally
		    {
                // Crash reporting is turned off even when a shutdown step throws.
                NativeCrashReporter.Disable();
            }
		}

		private void PrintLanguageTips()
		{
			// Bundle localizations are converted to culture names by ToCultureName for matching
			// against the known languages.
			IEnumerable<string> cultures = NSBundle.MainBundle.Localizations.Select(localization => ToCultureName(localization));
			StringBuilder message = new StringBuilder();
			message.AppendLine(EmbeddedStrings.ReadString(125));

		    bool HasTips = false;
		    foreach (var languageInfo in LocalizationManager.LanguageInfos)
			{
				CultureInfo cultureInfo = CultureInfo.GetCultureInfo(languageInfo.CultureName);
				// Walks up each language's parent cultures until one matches a bundle
				// localization. Reaching the invariant culture, whose name is empty, means nothing
				// matched, and a tip line is added. For example, fr-CA stops at fr if the bundle
				// has fr, but adds a tip if no French localization exists.
				while (!cultures.Any(culture => culture == cultureInfo.Name))
				{
					cultureInfo = cultureInfo.Parent;

					if (string.IsNullOrEmpty(cultureInfo.Name))
					{
						HasTips = true;
					    message.AppendLine(languageInfo.Text + EmbeddedStrings.ReadString(170) + languageInfo.CultureName + EmbeddedStrings.ReadString(175));

						break;
					}
				}
			}

		    // The message is shown only if at least one language found no match.
		    if (HasTips)
		    {
		        UIService.ShowMessage(message.ToString());
		    }
		}

		/// <summary>
		/// Forces the garbage handler to collect.
		/// </summary>
		[Export("collect")]
		void OnCollect()
		{
			// Collecting up to MaxGeneration covers every generation.
			GC.Collect( GC.MaxGeneration );
		}

		private void OnDidActivateNotification(object sender, UNCDidActivateNotificationEventArgs e)
		{
			// Notifications without user info, without the embedded key, or whose value is not an
			// NSNumber are ignored.
			if (e?.Notification?.UserInfo != null)
			{
				if (e.Notification.UserInfo.ContainsKey(new NSString(EmbeddedStrings.ReadString(178))))
				{
					NSNumber number = e.Notification.UserInfo.ValueForKey(new NSString(EmbeddedStrings.ReadString(178))) as NSNumber;
					if (number != null)
					{
						// The stored integer is cast to NotificationAction and executed.
						TrayNotifierService.ExecuteNotificationAction((NotificationAction)(int)number.Int32Value);
					}
				}
			}
		}

		private static string ToCultureName(string localization)
		{
			// One specific localization maps to a fixed culture name; all others swap underscores
			// for hyphens, so pt_BR becomes pt-BR.
			if (localization == EmbeddedStrings.ReadString(191))
			{
				return EmbeddedStrings.ReadString(202);
			}
			return localization.Replace('_', '-');
		}

		private void SetupMainMenu()
		{
			// The first item hosts the application menu and the second the Edit menu. Items are
			// created without a target, so AppKit sends their actions through the responder chain.
			NSMenu mainMenu = new NSMenu( EmbeddedStrings.ReadString(228) );

			NSMenuItem mainMenuItem = mainMenu.AddItem( EmbeddedStrings.ReadString(245), null, string.Empty );
			NSMenu appMenu = new NSMenu( EmbeddedStrings.ReadString(245) );
			mainMenu.SetSubmenu( appMenu, mainMenuItem );

			mainMenuItem = mainMenu.AddItem( UIResources.mnuEdit, null, string.Empty );
			NSMenu editMenu = new NSMenu( UIResources.mnuEdit );
			NSMenuItem undoMenuItem = editMenu.AddItem(UIResources.mnuUndo, new Selector( EmbeddedStrings.ReadString(256) ), EmbeddedStrings.ReadString(267));
			NSMenuItem redoMenuItem = editMenu.AddItem(UIResources.mnuRedo, new Selector( EmbeddedStrings.ReadString(270) ), EmbeddedStrings.ReadString(281));
			editMenu.AddItem( NSMenuItem.SeparatorItem );
			editMenu.AddItem(UIResources.mnuCut, new Selector(EmbeddedStrings.ReadString(284)), EmbeddedStrings.ReadString(293));
			editMenu.AddItem(UIResources.mnuCopy, new Selector(EmbeddedStrings.ReadString(296)), EmbeddedStrings.ReadString(307));
			NSMenuItem pasteMenuItem = editMenu.AddItem(UIResources.mnuPaste, new Selector(EmbeddedStrings.ReadString(310)), EmbeddedStrings.ReadString(323));
		    // Move shares Paste's key equivalent. With Option+Command and Alternate set, it
		    // replaces Paste in the open menu while Option is held, which relies on it directly
		    // following the Paste item.
		    NSMenuItem moveToPasteMenuItem = editMenu.AddItem(UIResources.mnuMove, new Selector(EmbeddedStrings.ReadString(326)), EmbeddedStrings.ReadString(323));
            moveToPasteMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;
            moveToPasteMenuItem.Alternate = true;
            NSMenuItem pasteAndMatchStyleMenuItem = editMenu.AddItem(UIResources.mnuPasteAndMatchStyle, new Selector(EmbeddedStrings.ReadString(337)), EmbeddedStrings.ReadString(372));
			pasteAndMatchStyleMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;
			NSMenuItem deleteMenuItem = editMenu.AddItem(UIResources.butDelete, new Selector(EmbeddedStrings.ReadString(375)), EmbeddedStrings.ReadString(390));
			NSMenuItem selectAllMenuItem = editMenu.AddItem(UIResources.mnuSelectAllWithoutAmpersand, new Selector(EmbeddedStrings.ReadString(393)), EmbeddedStrings.ReadString(414));
			mainMenu.SetSubmenu( editMenu, mainMenuItem );

			// Assigning replaces any existing main menu.
			NSApplication.SharedApplication.MainMenu = mainMenu;
		}

		private void SetupInitialUIConfiguration()
		{
			// Analytics are initialized before the start event is recorded.
			AnalyticsManager.Initialize();
			AnalyticsManager.AddApplicationStartEvent();

			SetupMainMenu();

			// Disabled again at the end of WillTerminate.
			NativeCrashReporter.Enable();
		}

		private bool OnShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification)
		{
			return true;
		}
    }
}

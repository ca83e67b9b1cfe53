/*
 * Coordinates the Mac main window. A single shared window delegate reacts to AppKit events for
 * closing, resizing, key focus, minimizing, full screen and sheet placement. Static hooks run
 * around the first load: BeforeFirstLoad checks the default configuration file by MD5 hash and may
 * apply its registration or reset the options, DoFirstLoad does the startup work, and
 * AfterFirstLoad signs in and shows subscription notices. Idle and minimize handling can log off
 * the data source and lock the application, each governed by its own settings.
 */
#pragma warning disable 108

namespace Daldevel.RemoteDesktopManager.Managers
{
    using AppKit;
    using Foundation;
    using System;
    using System.Linq;
    using System.IO;
    using System.Web.Services.Description;
    using System.Windows.Forms;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Options;
    using Daldevel.RemoteDesktopManager.Decorators;
    using Daldevel.RemoteDesktopManager.Forms;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.RemoteDesktopManager.Controls;

    public static class MainFormManager
    {
        /// <summary>
        /// Keeps per-window state across events: Miniaturizing is true between WillMiniaturize and
        /// DidMiniaturize, and _previousNavigationWidth carries the navigation width from
        /// WillEnterFullScreen to DidExitFullScreen.
        /// </summary>
        internal class MainFormWindowDelegateMac : NSWindowDelegate
        {
            public MainFormWindowDelegateMac()
            {
                Miniaturizing = false;
            }

            public bool Miniaturizing { get; private set; }

            /// <summary>
            /// Stays 50 until WillEnterFullScreen records a real width, and is also the fallback
            /// when the main form is not a MainWindowController.
            /// </summary>
            nfloat _previousNavigationWidth = 50;

            /// <summary>
            /// Always returns false, so AppKit never closes the window itself. With the Hide
            /// behavior the window is closed by calling Close directly, which in AppKit does not
            /// ask this delegate again; otherwise the application exits.
            /// </summary>
            public override bool WindowShouldClose(NSObject sender)
            {
                if (OptionManager.Options.MainWindowCloseButtonBehavior == MainWindowCloseButtonBehavior.Hide)
                {
                    (sender as NSWindow)?.Close();
                }
                else
                {
                    ActionManager.ExitApplication(true);
                }

                return false;
            }


            /// <summary>
            /// Raises each dimension to at least the value from GetMinimalSize. The request passes
            /// unchanged only when both dimensions are strictly greater. With a 600x500 minimum,
            /// 400x700 becomes 600x700, and exactly 600x500 falls through and comes back as
            /// 600x500.
            /// </summary>
            public override CoreGraphics.CGSize WillResize(NSWindow sender, CoreGraphics.CGSize toFrameSize)
            {
                CoreGraphics.CGSize minimalSize = GetMinimalSize();
                if (toFrameSize.Width > minimalSize.Width)
                {
                    if (toFrameSize.Height > minimalSize.Height)
                    {
                        return toFrameSize;
                    }
                }

                var width = toFrameSize.Width;
                var height = toFrameSize.Height;
                return new CoreGraphics.CGSize(width < minimalSize.Width ? minimalSize.Width : width, height < minimalSize.Height ? minimalSize.Height : height);
            }


            /// <summary>
            /// Only windows whose controller implements ISplitableForm become the active MDI host.
            /// Any other window leaves the previous host in place.
            /// </summary>
            public override void DidBecomeKey(NSNotification notification)
            {
                var nsWindow = notification.Object as NSWindow;
                if (nsWindow == null)
                {
                    return;
                }

                if (!(nsWindow.WindowController is ISplitableForm form))
                {
                    return;
                }

                EmbeddedViewManager.ActiveMdiHost = form;
            }

            public override void DidMiniaturize(NSNotification notification)
            {
                Miniaturizing = false;
            }

            /// <summary>
            /// Only windows that have a toolbar trigger a refresh of the ribbon views.
            /// </summary>
            public override void DidResize(NSNotification notification)
            {
                var nsWindow = notification.Object as NSWindow;
                if (nsWindow != null)
                {
                    if (nsWindow.Toolbar != null)
                    {
                        DecoratorManager.RibbonControlDecorator.UpdateRibbonViews();
                    }
                }
            }

            /// <summary>
            /// Saves the navigation width so DidExitFullScreen can restore it after the full-screen
            /// layout changes it.
            /// </summary>
            public override void WillEnterFullScreen(NSNotification notification)
            {
                _previousNavigationWidth = (GlobalManager.MainForm as global::RemoteDesktopManager.MainWindowController)?.GetNavigationWidth() ?? 50;
            }

            /// <summary>
            /// Redraws the quick toolbar unless the ribbon is disabled. It then finds the toolbar
            /// full-screen window among all application windows by its class name and sets the
            /// sublayers of each gradient layer in its content view. They are hidden while the
            /// ribbon is enabled and shown when it is disabled.
            /// </summary>
            public override void DidEnterFullScreen(NSNotification notification)
            {
                var nsWindow = notification.Object;

                if (!OptionService.DisableRibbonMac)
                {
                    DecoratorManager.RibbonControlDecorator?.RedrawQuickToolbarItems();
                }

                foreach (NSWindow window in NSApplication.SharedApplication.DangerousWindows)
                {
                    if (window.Class.Name == "NSToolbarFullScreenWindow")
                    {
                        foreach (var caLayer in window.ContentView.Layer.Sublayers)
                        {
                            if (caLayer.Class.Name == "CAGradientLayer")
                            {
                                foreach (var sublayer in caLayer.Sublayers)
                                {
                                    sublayer.Hidden = !(OptionManager.Options.DisableRibbonMac);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Redraws the toolbar as on entry, then restores the navigation width saved in
            /// WillEnterFullScreen.
            /// </summary>
            public override void DidExitFullScreen(NSNotification notification)
            {
                var nsWindow = notification.Object;

                if (!OptionService.DisableRibbonMac)
                {
                    DecoratorManager.RibbonControlDecorator?.RedrawQuickToolbarItems();
                }

                (GlobalManager.MainForm as global::RemoteDesktopManager.MainWindowController)?.SetNavigationWidth(_previousNavigationWidth);
            }

            /// <summary>
            /// Runs two independent checks, so both can act at once. The data source settings may
            /// log off the connection, and the application option may lock the application, but
            /// only if it is not already locked.
            /// </summary>
            public override void WillMiniaturize(NSNotification notification)
            {
                Miniaturizing = true;

                if (ConnectionManager.DataSourceSettings.AutoLockOnMinimize == DefaultBoolean.Yes)
                {
                    ConnectionManager.Logoff();
                }

                if (OptionManager.Options.AutoLockOnMinimize)
                {
                    if (!LockService.IsLocked)
                    {
                        LockService.Lock(false, true);
                    }
                }
            }

            /// <summary>
            /// Sheets attach 24 points below the top of the content view while the ribbon is shown
            /// and the main form is unlocked, otherwise at the top edge itself. AppKit's origin is
            /// bottom-left, so with a content height of 700 the sheet rectangle sits at y 676
            /// rather than 700.
            /// </summary>
            public override CoreGraphics.CGRect WillPositionSheet(NSWindow window, NSWindow sheet, CoreGraphics.CGRect usingRect)
            {
                if (!OptionService.DisableRibbonMac)
                {
                    if (!GlobalManager.MainForm.IsLocked)
                    {
                        return new CoreGraphics.CGRect(0, (window.ContentView.Frame.Height - 24), window.ContentView.Frame.Width, 0);
                    }
                }

                return new CoreGraphics.CGRect(0, window.ContentView.Frame.Height, window.ContentView.Frame.Width, 0);
            }

            /// <summary>
            /// Before full screen takes effect, hides the first visible window whose description
            /// contains the main window's type name. The proposed size is returned unchanged.
            /// </summary>
            public override CoreGraphics.CGSize WillUseFullScreenContentSize(NSWindow window, CoreGraphics.CGSize proposedSize)
            {
                var mainWindow = NSApplication.SharedApplication.DangerousWindows.FirstOrDefault(s => s.IsVisible && s.Description.Contains("RemoteDesktopManager.MainWindow"));
                if (mainWindow != null)
                {
                    mainWindow.IsVisible = false;
                }

                return proposedSize;
            }

            /// <summary>
            /// Ignores the proposed options and always requests full screen with the Dock and menu
            /// bar hidden automatically.
            /// </summary>
            public override NSApplicationPresentationOptions WillUseFullScreenPresentationOptions(NSWindow window, NSApplicationPresentationOptions proposedOptions)
            {
                return NSApplicationPresentationOptions.FullScreen | NSApplicationPresentationOptions.AutoHideDock | NSApplicationPresentationOptions.AutoHideMenuBar;
            }
        }

        /// <summary>
        /// True only while DoFirstLoad runs, and reset in its finally block even if a step throws.
        /// </summary>
        public static bool ExecutingFirstLoad { get; set; }

        static readonly MainFormWindowDelegateMac _windowDelegateMac = new MainFormWindowDelegateMac();
        static internal MainFormWindowDelegateMac WindowDelegateMac
        {
            get { return _windowDelegateMac; }
        }

        /// <summary>
        /// Connection frames passed to RegisterFrameConnectionView are added here.
        /// </summary>
        static readonly System.Collections.Generic.List<BaseConnectionListViewController> ConnectionFrames = new System.Collections.Generic.List<BaseConnectionListViewController>();

        public static void AddSystemMenus(IntPtr handle)
        {
        }

        /// <summary>
        /// Initializes the tray first. Automatic sign-in runs only with an internet connection, and
        /// DisableGoOfflineFromLucidLogin is set just for the duration of the login; the finally
        /// block clears it even if Login throws. An expired subscription is reported in preference
        /// to the end of the free upgrade period, and only one of the two messages is shown.
        /// </summary>
        public static void AfterFirstLoad(bool processAutoOpen)
        {
            TrayNotifierManager.Initialize();

            if (OptionManager.Options.RDMOAutomaticSignIn)
            {
                if (NetworkHelper.IsInternetConnected)
                {
                    try
                    {
                        RDMOService.DisableGoOfflineFromLucidLogin = true;
                        var isConnected = RDMOManager.Login(false, true);
                    }
                    finally
                    {
                        RDMOService.DisableGoOfflineFromLucidLogin = false;
                    }
                }
            }

            if (RegistrationManager.SubscriptionExpired)
            {
                RegistrationManager.ShowSubscriptionExpired();
            }
            else if (RegistrationManager.IsFreeUpgradePeriodOver)
            {
                RegistrationManager.ShowFreeUpgradePeriodOver();
            }
        }

        /// <summary>
        /// Acts only when the default configuration file exists, its MD5 hash is non-empty and it
        /// differs from the hash stored in the options. A file with the same content therefore
        /// prompts once.
        /// </summary>
        public static void BeforeFirstLoad(IMainFormMac mainForm)
        {
            if (File.Exists(FileService.DefaultConfigurationFileName))
            {
                var md5 = FileService.GetFileMD5Hash(FileService.DefaultConfigurationFileName);
                if (!string.IsNullOrEmpty(md5))
                {
                    if (md5 != OptionManager.Options.DefaultMD5Hash)
                    {
                        string name = string.Empty;
                        string email = string.Empty;
                        string serial = string.Empty;

                        try
                        {
                            // Registration data is taken from the file only when it has a serial,
                            // that serial yields an expiration date not yet past, and that date is
                            // later than the current upgrade expiration or none is set. Any
                            // exception is logged silently and leaves serial empty, so the file
                            // counts as not found.
                            var tmpOption = (Option)SerializationManager.LoadObjectFromFile(FileService.DefaultConfigurationFileName, typeof(Option));
                            if (!string.IsNullOrEmpty(tmpOption.RegistrationSerial))
                            {
                                var regError = RegistrationService.CheckRegistration();
                                var expirationDate = RegistrationService.GetExpirationDateFromSerial(tmpOption.RegistrationSerial);
                                if (expirationDate.HasValue)
                                {
                                    if (expirationDate.Value >= DateTime.Now)
                                    {
                                        if (!RegistrationService.UpgradeExpiration.HasValue || RegistrationService.UpgradeExpiration < expirationDate)
                                        {
                                            name = tmpOption.RegistrationName;
                                            email = tmpOption.RegistrationEmail;
                                            serial = tmpOption.RegistrationSerial;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogManager.LogSilentError(e);
                        }

                        var found = !string.IsNullOrEmpty(serial);
                        
                        DialogResult dialogResult;

                        // The alert shown depends on whether a usable license was found in the
                        // file.
                        if (found)
                        {
                            dialogResult = DialogHelper.RunAlertSheet(NSAlertStyle.Warning, Resources.ConfigurationDefaultFileName, Resources.ConfigurationLicenseBeusefulUsedForRdmAddon, Resources.ConfigurationApply, Resources.ConfigurationDoNotApply, (string) null, null);
                        }
                        else
                        {
                            dialogResult = DialogHelper.RunAlertSheet(NSAlertStyle.Warning, Resources.ConfigurationDefaultFileName, Resources.ConfigurationApply, Resources.ConfigurationDoNotApply, (string) null, (string) null, null);
                        }

                        // An OK result with a found license copies the registration into the
                        // options and checks it again. A Cancel result without a license, or None
                        // with one, backs up the current option file, loads the defaults and
                        // refreshes the data sources. Any other result changes nothing but the
                        // stored hash.
                        if (dialogResult == DialogResult.OK && found)
                        {
                            OptionManager.Options.RegistrationName = name;
                            OptionManager.Options.RegistrationEmail = email;
                            OptionManager.Options.RegistrationSerial = serial;
                            var foundRegError = RegistrationService.CheckRegistration();
                        }
                        else if ((dialogResult == DialogResult.Cancel && !found) || (dialogResult == DialogResult.None && found))
                        {
                            OptionManager.BackupCurrentOptionFileName();
                            OptionManager.LoadDefaultOption();
                            mainForm.RefreshDataSources();
                        }
                        
                        // The hash is stored whatever the user chose, so the same file does not
                        // prompt again.
                        OptionManager.Options.DefaultMD5Hash = md5;
                    }
                }
            }
        }

        public static void ChangeWindowMessageFilters()
        {
        }

        /// <summary>
        /// Does nothing outside Remote Desktop Manager. The free edition asks for registration only
        /// when it is not registered as free. Other editions show the trial-expired message before
        /// asking, or ask when there is no enterprise registration.
        /// </summary>
        public static void CheckRegistration()
        {
            if (!ApplicationManager.IsRemoteDesktopManager)
            {
                return;
            }

            if (RegistrationManager.IsFreeEdition)
            {
                if (!RegistrationManager.IsRegisteredFree)
                {
                    ActionManager.RegisterVersion();
                }
            }
            else
            {
                bool result = true;

                if (RegistrationManager.IsTrialExpired)
                {
                    Client.MessageBox.Show(MsgResources.TrialIsExpired);
                    ActionManager.RegisterVersion();
                }
                else if (!RegistrationManager.IsRegisteredEnterprise())
                {
                    ActionManager.RegisterVersion();
                }
            }
        }

        /// <summary>
        /// Runs its work through ThreadManager.Invoke and only once the idle event reports more
        /// than 30 seconds. Both timeouts are in minutes and are multiplied by 1000*60, so 5
        /// minutes is compared as 300000 against GetIdleTime. The data source logoff and the
        /// application lock are checked separately.
        /// </summary>
        public static void DoApplicationIdle(ApplicationIdleTimer.ApplicationIdleEventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                var idleDuration = e.IdleDuration;
                var totalSeconds = idleDuration.TotalSeconds;
                if (totalSeconds > 30)
                {
                    var time = ApplicationIdleTimer.GetIdleTime();
                    if (time >= (ConnectionManager.DataSourceSettings.AutoLockTimeOut * 1000 * 60))
                    {
                        if (ConnectionManager.DataSourceSettings.AutoLockOnIdle == DefaultBoolean.Yes)
                        {
                            var isReady = ConnectionManager.IsReady;
                            if (isReady)
                            {
                                ConnectionManager.Logoff();
                            }
                        }
                    }

                    if (time >= (OptionManager.Options.AutoLockTimeOut * 1000 * 60))
                    {
                        // The application is not locked while a modal session is running, even
                        // after the timeout.
                        var hasModalSession = DialogHelper.HasModalSession;
                        if (!hasModalSession)
                        {
                            if (OptionManager.Options.AutoLockOnIdle)
                            {
                                var canLockApplication = LockService.CanLockApplication;
                                if (canLockApplication)
                                {
                                    if (!LockService.IsLocked)
                                    {
                                        LockService.Lock(true, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }, false, false);
        }

        /// <summary>
        /// ExecutingFirstLoad is reset in the finally block, so an exception from data source
        /// selection cannot leave it set.
        /// </summary>
        public static void DoFirstLoad(IMainFormMac mainform)
        {
            ExecutingFirstLoad = true;
            try
            {
                ApplicationState.ShowRegisterPopupIfNeeded = true;
                if (OptionManager.Options.PromptDataSourceOnStartUp)
                {
                    DataSourceService.SelectDataSource();
                }

                HttpBrowserLinkerManager.Start();
            }
            finally
            {
                ExecutingFirstLoad = false;
            }
        }

        /// <summary>
        /// Defaults to 600x500. A width or height option replaces its default only when it is
        /// positive, so zero or a negative value keeps the default. WillResize uses this as its
        /// lower bound.
        /// </summary>
        public static CoreGraphics.CGSize GetMinimalSize()
        {
            var minimumWidth = 600;
            if (OptionManager.Options.MainFormMinimalWidth > 0)
            {
                minimumWidth = OptionManager.Options.MainFormMinimalWidth;
            }

            var minimumHeight = 500;
            if (OptionManager.Options.MainFormMinimalHeight > 0)
            {
                minimumHeight = OptionManager.Options.MainFormMinimalHeight;
            }

            return new CoreGraphics.CGSize(minimumWidth, minimumHeight);
        }

        public static void HandleClipboardLabel(object container)
        {

        }

        /// <summary>
        /// Readies the main window before a frame is embedded in it: its dashboard tab is created the first time
        /// (the dashboard itself opens while this runs, so its own opening skips this step); with openDashboard an
        /// existing dashboard is opened as well.
        /// </summary>
        public static void InitializeMainWindow(IMainFormMac form, bool openDashboard)
        {
            if (EmbeddedViewManager.FreEmbeddedDashboard == null)
            {
                InitializeDashboard(form);
            }
            else if (openDashboard)
            {
                EmbeddedViewManager.OpenDashboard(form);
            }
        }

        /// <summary>
        /// A null form is ignored. Otherwise a new dashboard controller is created and opened
        /// maximized through EmbeddedViewManager with the small dashboard ribbon icon.
        /// </summary>
        public static void InitializeDashboard(IMainFormMac form)
        {
            if (form == null)
            {
                return;
            }

            EmbeddedDashboardViewController userControl = new EmbeddedDashboardViewController(form);
            var connectionContainer = EmbeddedViewManager.Open(null, userControl, false, OpenConnectionMode.Maximized, false, ImageResources.RibbonDashboardSmall, true, null);
        }

        /// <summary>
        /// Null arguments are ignored. Duplicates are not checked, so registering the same frame
        /// twice adds it twice and initializes it twice. The frame is added to the list before
        /// Initialize runs.
        /// </summary>
        public static void RegisterFrameConnectionView(IMainFormMac mainForm ,BaseConnectionListViewController frame)
        {
            if (frame == null || mainForm == null)
            {
                return;
            }

            ConnectionFrames.Add(frame);
            frame.Initialize(mainForm);
        }

        /// <summary>
        /// Only the embedded dashboard saves options here, and only when it exists.
        /// </summary>
        public static void SaveOptions(IMainFormMac mainForm)
        {
            if (EmbeddedViewManager.FreEmbeddedDashboard != null)
            {
                EmbeddedViewManager.FreEmbeddedDashboard.SaveOptions();
            }
        }

        public static void SetSystemMenus()
        {
        }

        static void WindowProc(object window, string message)
        {
        }
    }
}

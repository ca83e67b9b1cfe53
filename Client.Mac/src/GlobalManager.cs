/*
 * Acts as the Mac client's static hub for the main window and its dialogs. InitialiseMainMenu
 * builds the menu managers and then sets IsAppLoaded; until then MainForm returns null, and so do
 * the refresh, control-state, tree and theme helpers that read it. View refreshes pass through a
 * counter that AddLockRefresh and RemoveLockRefresh raise and lower, so nested batches of changes
 * redraw only once. Alert, confirmation, input and wait helpers all go through DialogHelper, and
 * several of them turn its OK/Cancel results into Yes/No/Cancel. The about, search, options,
 * diagnostic and TRP player windows are each created once and then reused.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Builder;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using AppKit;
using Foundation;
using RemoteDesktopManager.Business;
using RemoteDesktopManager.Mac;

using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;
using Daldevel.RemoteDesktopManager.Services;
using System.Runtime.InteropServices;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    internal static class GlobalManager
    {
        #region ViewMode
        /// <summary>
        /// Setting the mode always refreshes the main view, even when the value is unchanged. The
        /// filter is reapplied only when the mode actually changes to something other than Multi.
        /// For example, going from Multi to another mode applies the filter, but setting Multi
        /// twice only refreshes.
        /// </summary>
        public static ViewMode CurrentViewMode
        {
            get { return currentViewMode; }
            set
            {
                bool viewModedHasChanged = currentViewMode != value;

                currentViewMode = value;

                MainForm.RefreshView(false);

                if (viewModedHasChanged)
                {
                    if (currentViewMode != ViewMode.Multi)
                    {
                        MainForm.ApplyFilter();
                    }
                }
            }
        }
        #endregion

        #region Action Refresh

        /// <summary>
        /// Starts a batch in which RefreshView skips redrawing. Calls nest, so each call must be
        /// matched by one RemoveLockRefresh.
        /// </summary>
        public static void AddLockRefresh()
        {
            refreshViewLockCount++;
        }

        /// <summary>
        /// Lowers the counter but never below zero. Once it reaches zero, the view is refreshed
        /// through Kernel.UIService. An unmatched call made while the counter is already zero
        /// therefore still triggers a refresh.
        /// </summary>
        public static void RemoveLockRefresh(bool forceRefreshView = false)
        {
            if (refreshViewLockCount > 0)
            {
                refreshViewLockCount--;
            }

            if (refreshViewLockCount == 0)
            {
                Kernel.UIService.RefreshView(forceRefreshView);
            }
        }
        #endregion

        #region Alert Methods
        /// <summary>
        /// Marshals onto the UI thread through ThreadManager and shows the error window modally.
        /// The using block disposes the controller once the modal loop ends.
        /// </summary>
        public static bool HandleException(Exception exception)
        {
            ThreadManager.Invoke(() =>
            {

                using (ErrorWindowController frmError = new ErrorWindowController(exception))
                {
                    NSApplication.SharedApplication.RunModalForWindow(frmError.Window);
                }
            });
            // Returns false whatever happens in the dialog.
            return false;
        }

        /// <summary>
        /// Shows a critical alert, attached to owner when one is given. It returns false regardless
        /// of which button is pressed.
        /// </summary>
        public static bool ShowError(string errorMessage, string informativeText = null, NSWindow owner = null)
        {
            DialogResult alert = DialogHelper.RunAlertForWindow(owner, NSAlertStyle.Critical, errorMessage, null, null, informativeText);
            return false;
        }

        public static void ShowMessage(string message)
        {
            DialogResult alert = DialogHelper.ShowMessage(message, NSAlertStyle.Informational);
        }

        public static void ShowMessage(string message, string informativeText)
        {
            DialogHelper.ShowMessage(message, informativeText, NSAlertStyle.Informational);
        }

        public static void ShowMessage(string message, NSWindow window)
        {
            DialogResult alert = DialogHelper.ShowMessage(window, message, NSAlertStyle.Informational);
        }

        public static void ShowInformationMessage(string message, NSWindow owner = null)
        {
            DialogResult alert = DialogHelper.RunAlertForWindow(owner, NSAlertStyle.Informational, message);
        }

        /// <summary>
        /// Shortcut overload: no owner window and no "do not ask again" option.
        /// </summary>
        public static bool ShowWarning(string message)
        {
            return ShowWarning(message, null, false);
        }

        /// <summary>
        /// Passes an empty informative text to the full overload.
        /// </summary>
        public static bool ShowWarning(string message, NSWindow owner, bool doNotAskAgain)
        {
            return ShowWarning(message, string.Empty, owner, doNotAskAgain);
        }

        /// <summary>
        /// Returns true only when DialogHelper reports OK; any other result counts as a refusal.
        /// </summary>
        public static bool ShowWarning(String errorMessage, String informativeText, NSWindow owner, bool doNotAskAgain)
        {

            var res = DialogHelper.ShowConfirmationMessage(owner, errorMessage, informativeText, doNotAskAgain);

            return (res == DialogResult.OK ? true : false);
        }

        public static DialogResult ShowWarningWithYesAll(string errorMessage)
        {
            return DialogHelper.ShowConfirmationMessageWithButtonYesAll(errorMessage);
        }

        /// <summary>
        /// Builds the detailed save-denied text with CreateCanSaveErrorMessage and shows it as a
        /// critical error.
        /// </summary>
        public static void ValidateCanSave(CanSaveResult canSaveResult)
        {
            ShowError(CreateCanSaveErrorMessage(canSaveResult, true));
        }

        #endregion

        #region Form About

        /// <summary>
        /// Cached about window, created on the first GetAboutBox call and returned on every later
        /// call.
        /// </summary>
        static IAboutForm frmAbout;
        /// <summary>
        /// Creates the instance by reflection from AboutType. If the created object does not
        /// implement IAboutForm, the `as` cast leaves the field null, and the next call tries
        /// again.
        /// </summary>
        public static IAboutForm GetAboutBox()
        {
            if (frmAbout == null)
                frmAbout = Activator.CreateInstance(AboutType) as IAboutForm;

            return frmAbout;
        }
        public static Type AboutType
        {
            get { return typeof(AboutWindowController); }
        }
        #endregion

        #region Advanced Search
        /// <summary>
        /// Lazily created singleton; its setter is private, so only GetAdvancedSearchBox assigns
        /// it.
        /// </summary>
        public static IAdvancedSearchForm FrmAdvancedSearch { get; private set; }

        /// <summary>
        /// Same create-once pattern as GetAboutBox, using AdvancedSearchControllerType.
        /// </summary>
        public static IAdvancedSearchForm GetAdvancedSearchBox()
        {
            if (FrmAdvancedSearch == null)
                FrmAdvancedSearch = Activator.CreateInstance(AdvancedSearchControllerType) as IAdvancedSearchForm;

            return FrmAdvancedSearch;
        }

        public static Type AdvancedSearchControllerType
        {
            get { return typeof(AdvancedSearchWindowController); }
        }

        public static IMultiVaultAdvancedSearchForm FrmMultiVaultSearch { get; private set; }

        /// <summary>
        /// Same create-once pattern, using MultiVaultSearchControllerType; this cache is separate
        /// from the single-vault search window.
        /// </summary>
        public static IMultiVaultAdvancedSearchForm GetMultiVaultSearchBox()
        {
            if (FrmMultiVaultSearch == null)
                FrmMultiVaultSearch = Activator.CreateInstance(MultiVaultSearchControllerType) as IMultiVaultAdvancedSearchForm;

            return FrmMultiVaultSearch;
        }

        public static Type MultiVaultSearchControllerType
        {
            get { return typeof(MultiVaultAdvancedSearchWindowController); }
        }

        #endregion

        #region Diagnostic
        public static DiagnosticWindowController FrmDiagnostic { get; private set; }

        /// <summary>
        /// The controller is created once, but LoadData runs on every call, so reopening the window
        /// shows fresh data before it is brought to the front.
        /// </summary>
        public static void ShowDiagnostic()
        {
            if (FrmDiagnostic == null)
                FrmDiagnostic = new DiagnosticWindowController();

            FrmDiagnostic.LoadData();
            FrmDiagnostic.Window.MakeKeyAndOrderFront(new NSObject());
        }
        #endregion

        #region License

        /// <summary>
        /// Shows the subscription-expired error and always returns false.
        /// </summary>
        public static bool ShowErrorTrialOrLicenseExpired()
        {
            bool ret = ShowError(Properties.MsgResources.TheCurrentSubscriptionIsExpired);
            return false;
        }

        #endregion

        #region Main Menu
        public static MainMenuManager MainMenuManager { get; private set; }
        #endregion

        #region Message
        /// <summary>
        /// Sets MessageShown before dispatching the action through ThreadManager, so the flag is
        /// already true while the action is still queued.
        /// </summary>
        public static void InvokeMessage(Action action)
        {
            MessageShown = true;
            ThreadManager.Invoke(action, false, false);
        }

        public static void AsyncLockUI(string title)
        {
            DialogHelper.Lock(title);
        }

        public static void AsyncLockUI(string title, int secondDelay)
        {
            DialogHelper.Lock(title, secondDelay);
        }

        /// <summary>
        /// Shows the title as a status tooltip first, then runs act under a UI lock. The lock is
        /// attached to owner when one is given and is application-wide otherwise.
        /// </summary>
        public static void AsyncLockUI(string title, Action act, NSWindow owner = null)
        {
            Kernel.UserNotificationService.ShowStatusToolTip(title, title, null);

            if (owner == null)
            {
                DialogHelper.Lock(act, title);
            }
            else
            {
                DialogHelper.Lock(owner, act, title);
            }
        }

        /// <summary>
        /// Same as the overload above, but act receives the wait-progress window, and delay is
        /// forwarded to DialogHelper.Lock.
        /// </summary>
        public static void AsyncLockUI(string title, int delay, Action<Core.IWaitProgressWindow> act, NSWindow owner = null)
        {
            Kernel.UserNotificationService.ShowStatusToolTip(title, title, null);

            if (owner == null)
            {
                DialogHelper.Lock(act, delay, title);
            }
            else
            {
                DialogHelper.Lock(owner, act, delay, title);
            }
        }

        /// <summary>
        /// Unlocks through ThreadManager so that worker threads can release a lock taken by
        /// AsyncLockUI.
        /// </summary>
        public static void AsyncUnlockUI()
        {
            ThreadManager.Invoke(() => DialogHelper.Unlock(), false, false);
        }

        public static void ShowInformation(string message)
        {
            System.Windows.Forms.DialogResult res = DialogHelper.RunAlertSheet(NSAlertStyle.Warning, message, null, null, null, null, null);
        }

        public static void ShowInformation(string message, NSWindow owner)
        {
            System.Windows.Forms.DialogResult res = DialogHelper.RunAlertForWindow(owner, NSAlertStyle.Warning, message);
        }

        /// <summary>
        /// Forwards link as the alert's informative text, with a single Yes button.
        /// </summary>
        public static void ShowInformation(string message, string link)
        {
            DialogHelper.RunAlertSheet(NSAlertStyle.Warning, message, UIResources.butYes, null, null, link, null);
        }

        /// <summary>
        /// Maps the sheet's result onto a three-way answer: OK becomes Yes, Cancel becomes No, and
        /// anything else becomes Cancel. For example, pressing the second button (reported as
        /// Cancel) returns No.
        /// </summary>
        public static DialogResult ShowInformation(Core.Graphics.IImage symbol, string text, string button1Text, string button2Text, string button3Text, string informativeText)
        {
            DialogResult res = DialogHelper.RunAlertSheet(NSAlertStyle.Informational, text, button1Text, button2Text, button3Text, informativeText, symbol);
            if (res == DialogResult.OK)
                return DialogResult.Yes;
            if (res == DialogResult.Cancel)
                return DialogResult.No;
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Same mapping as the overload above, but the alert is run for the NSWindow converted from
        /// owner rather than as an application sheet.
        /// </summary>
        public static DialogResult ShowInformation(Core.Graphics.IImage symbol, string text, string button1Text, string button2Text, string button3Text, string informativeText, Core.IWindow owner)
        {
            DialogResult res = DialogHelper.RunAlertForWindow(owner.ToNSWindow(), NSAlertStyle.Informational, text, button1Text, button2Text, button3Text, informativeText, symbol);
            if (res == DialogResult.OK)
                return DialogResult.Yes;
            if (res == DialogResult.Cancel)
                return DialogResult.No;
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Returns true only for OK; closing the alert any other way gives false.
        /// </summary>
        public static bool ShowOkCancel(string message)
        {
            return DialogHelper.RunAlertSheet(NSAlertStyle.Warning, message, UIResources.butOk, UIResources.butCancel, string.Empty, string.Empty, null) == DialogResult.OK;
        }

        public static DialogResult ShowInformationOkCancel(string message)
        {
            return DialogHelper.RunAlertSheet(NSAlertStyle.Informational, message, UIResources.butOk, UIResources.butCancel, string.Empty, string.Empty, null);
        }

        public static DialogResult ShowAlert(string message, string button1Text, string button2Text)
        {
            return DialogHelper.RunAlert(NSAlertStyle.Informational, message, button1Text, button2Text);
        }

        /// <summary>
        /// Same OK→Yes and Cancel→No translation as ShowInformation, using a critical style with
        /// Yes, No and Cancel buttons.
        /// </summary>
        public static DialogResult ShowErrorYesNoCancel(string message)
        {
            DialogResult res = DialogHelper.RunAlertSheet(NSAlertStyle.Critical, message, UIResources.butYes, UIResources.butNo, UIResources.butCancel, string.Empty, null);
            if (res == DialogResult.OK)
                return DialogResult.Yes;
            if (res == DialogResult.Cancel)
                return DialogResult.No;
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Same as ShowErrorYesNoCancel, but with the warning style.
        /// </summary>
        public static DialogResult ShowWarningYesNoCancel(string message)
        {
            DialogResult res = DialogHelper.RunAlertSheet(NSAlertStyle.Warning, message, UIResources.butYes, UIResources.butNo, UIResources.butCancel, string.Empty, null);
            if (res == DialogResult.OK)
                return DialogResult.Yes;
            if (res == DialogResult.Cancel)
                return DialogResult.No;
            return DialogResult.Cancel;
        }

        public static DialogResult ShowConfirmation(string message, bool doNotAskAgain = false)
        {
            return DialogHelper.ShowConfirmationMessage(message, doNotAskAgain);
        }

        /// <summary>
        /// Any result other than OK, including closing the alert, is reported as No.
        /// </summary>
        public static DialogResult ShowYesNo(string message)
        {
            if (DialogHelper.RunAlertSheet(NSAlertStyle.Warning, message, UIResources.butYes, UIResources.butNo, string.Empty, string.Empty, null) != DialogResult.OK)
                return DialogResult.No;

            return DialogResult.Yes;
        }

        public static void ShowMessageExpiredSubscription(string message)
        {
            System.Windows.Forms.DialogResult res = DialogHelper.RunSheetForController(new RDMOExpiredSubscriptionViewController());
        }


        /// <summary>
        /// Runs through InvokeMessage, so it sets MessageShown and is dispatched through
        /// ThreadManager. Choosing the second button, which maps to No, opens the RDMO campaign
        /// page through TrackingManager; the other buttons do nothing more.
        /// </summary>
        public static void ShowMessageAsync(string message)
        {
            InvokeMessage(() =>
            {
                if (Kernel.UIService.ShowYesNoCancelMessage(ImageResources.RibbonRDMOLarge, message, UIResources.butContinue, UIResources.butVisitRDMOWebSite, UIResources.butCancel, string.Empty) == DialogResult.No)
                {
                    TrackingManager.OpenUrl("", TrackingManager.CampaignRDMO);
                }
            });
        }

        /// <summary>
        /// The Retry button comes first when isWarning is true and second otherwise. The raw result
        /// is compared with 1 for a warning and 2 otherwise, which are the values of
        /// DialogResult.OK and DialogResult.Cancel, so the comparison tracks which position Retry
        /// occupies.
        /// </summary>
        public static bool ShowRetryCancel(string message, bool isWarning)
        {
            long type = 0;
            string firstButton = isWarning ? UIResources.butRetry : UIResources.butCancel;
            string secondButton = isWarning ? UIResources.butCancel : UIResources.butRetry;

            return ((int)DialogHelper.RunAlert((NSAlertStyle)type, message, firstButton, secondButton) == (isWarning ? 1 : 2));
        }

        public static bool ShowRetryCancel(string message)
        {
            return ShowRetryCancel(message, false);
        }


        /// <summary>
        /// Shows the schema error controller for the exception and returns whatever result that
        /// controller's dialog reports.
        /// </summary>
        public static DialogResult ShowSchemaError(Exception exception)
        {

            var schemaErroViewController = new SchemaErrorViewController(exception);
            var dialogResult = schemaErroViewController.ShowDialog();

            return dialogResult;
        }

        /// <summary>
        /// A null title or initial value is replaced with an empty string before the name dialog is
        /// built. A custom label is set only when one is non-empty.
        /// </summary>
        public static string InputBox(string title = null, string inputValue = null, string label = null, Core.IWindow parent = null)
        {
            if (inputValue == null)
            {
                inputValue = string.Empty;
            }
            if (title == null)
            {
                title = string.Empty;
            }


            var frmNewName = new NewNameViewController(title, null);
            frmNewName.TextValue = inputValue;

            if (!string.IsNullOrEmpty(label))
            {
                frmNewName.Label = label;
            }

            // Runs as a sheet on parent's window when parent is given; with no parent, a null
            // window is passed to DialogHelper.
            DialogResult result = DialogHelper.RunSheetForController(frmNewName, parent == null ? null : parent.ToNSWindow());

            // Any result other than Cancel counts as acceptance and returns the edited text.
            // Cancel returns null, which callers can tell apart from an empty entry.
            if (result != DialogResult.Cancel)
            {
                return frmNewName.TextValue;
            }
            return null;
        }

        /// <summary>
        /// Shows a timed message that closes after the given delay. It returns true only when the
        /// result is Yes.
        /// </summary>
        public static bool ShowShareLinkMessage(String message, int closeMessageAfterDelayMilliSecond)
        {
            System.Windows.Forms.DialogResult dialogResult = TimedMessageViewController.Show(message, closeMessageAfterDelayMilliSecond, Managers.ImageResources.RibbonInformationLarge.ToNSImage(), true);

            return (dialogResult == DialogResult.Yes ? true : false);
        }

        public static void ShowValidationMessage(String message)
        {
            DialogHelper.ShowValidationMessage(message);
        }
        #endregion

        #region Option form
        /// <summary>
        /// parentLevel matters only on the first call, when the window is created by reflection.
        /// Later calls return the cached window and ignore the argument.
        /// </summary>
        public static IOptionForm GetOptionsBox(int parentLevel)
        {
            if (formOption == null)
                formOption = Activator.CreateInstance(OptionsType, new object[] { parentLevel }) as IOptionForm;
            return formOption;
        }

        public static Type OptionsType
        {
            get { return typeof(OptionsWindowController); }
        }

        static IOptionForm formOption;
        #endregion

        #region TRP Player
        public static ITRPPlayerWindow FrmTRPPlayerWindow { get; private set; }
        /// <summary>
        /// On first use without a file name, prompts for a TRP file. If no path is obtained, it
        /// returns null and nothing is cached. Later calls reuse the window and load filename into
        /// it when one is given.
        /// </summary>
        public static ITRPPlayerWindow GetTRPPlayerWindow(string filename = null)
        {
            string path = filename;

            if (FrmTRPPlayerWindow == null)
            {
                if (string.IsNullOrEmpty(path))
                {
                    // The callback keeps only the first selected file. An empty or null selection
                    // leaves path unchanged.
                    DialogHelper.ShowOpenPanel(new string[] { Resources.FileExtensionTRP }, false, (r) =>
                     {
                         if (r != null && r.Length > 0)
                         {
                             path = r[0];
                         }
                     }, false, true);

                    // This check runs after ShowOpenPanel returns and reads whatever path the
                    // callback has set by then.
                    if (string.IsNullOrEmpty(path)) return null;
                }

                FrmTRPPlayerWindow = Activator.CreateInstance(TRPPlayerWindowControllerType, new object[] { path }) as ITRPPlayerWindow;
            }
            else
            {
                if (!string.IsNullOrEmpty(path))
                {
                    FrmTRPPlayerWindow.LoadFile(path);
                }
            }

            return FrmTRPPlayerWindow;
        }

        public static Type TRPPlayerWindowControllerType
        {
            get { return typeof(TrpPlayerWindowController); }
        }

        #endregion

        #region Refresh View

        public static void RefreshView()
        {
            RefreshView(false, false);
        }
        /// <summary>
        /// Returns immediately when MainForm is null, including before InitialiseMainMenu. force
        /// clears the connection cache even while refreshes are locked. The main view itself
        /// redraws only when the lock counter is zero.
        /// </summary>
        public static void RefreshView(bool forceRefreshView, bool force = false)
        {
            if (MainForm == null)
                return;

            if (force)
            {
                ConnectionManager.ResetCache();
            }

            if (refreshViewLockCount == 0)
            {
                MainForm.RefreshView(forceRefreshView);
            }
        }

        #endregion

        #region Form UI
        /// <summary>
        /// Does nothing until the app is loaded and the main form has been shown. The same guard
        /// applies to EnableSetControlStates.
        /// </summary>
        public static void DisableSetControlStates()
        {
            if (!IsAppLoaded || !MainFormShown)
                return;

            MainForm.DisableSetControlStates();

        }

        public static void EnableSetControlStates(bool refreshView = true)
        {
            if (!IsAppLoaded || !MainFormShown)
                return;

            MainForm.EnableSetControlStates(refreshView);
        }


        #endregion

        #region Context Menu

        public static SessionMenuManager ContextMenuManager { get; private set; }
        #endregion

        #region TreeView
        /// <summary>
        /// Single lock shared by the IsAppLoaded and AppLoaded accessors, so their flags are read
        /// and written under one monitor from any thread.
        /// </summary>
        private static readonly object lockSystemState = new object();
        /// <summary>
        /// Returns null when there is no main form or it has no current connection tree; otherwise
        /// returns that tree's tree view.
        /// </summary>
        public static ITreeList TreeView
        {
            get
            {
                if (MainForm != null)
                {
                    var tree = MainForm.CurrentAllConnectionTree;
                    if (tree == null)
                    {
                        return null;
                    }

                    return tree.TreeView;
                }
                return null;

            }
        }

        #endregion

        #region EmbeddedMenu

        public static EmbeddedMenuManager EmbeddedMenuManager { get; private set; }
        #endregion

        #region ConnectionFilter

        /// <summary>
        /// Delegates to the filter control decorator, so its value depends on DecoratorManager
        /// being set up.
        /// </summary>
        public static ConnectionFilterViewController ConnectionFilter
        {
            get
            {
                return DecoratorManager.FilterControlDecorator.ConnectionFilter;
            }
        }

        #endregion

        #region Variables
        private static ViewMode currentViewMode;

        /// <summary>
        /// Reports true in every case, whatever the window's state.
        /// </summary>
        public static bool IsMainFormActive
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// With no main form available, the window is reported as minimised.
        /// </summary>
        public static bool IsMainFormMinimised
        {
            get
            {
                if (MainForm != null)
                    return MainForm.IsMiniaturized;

                return true;
            }
        }

        public static bool Loaded { get; set; }
        public static bool MainFormCreated { get; set; }
        public static bool MainFormReady { get; set; }
        public static bool MainFormShown { get; set; }
        /// <summary>
        /// Nesting depth of refresh locks. RefreshView redraws only at zero.
        /// </summary>
        private static int refreshViewLockCount = 0;

        /// <summary>
        /// Cached result of VersionCaption; null means it must be rebuilt, which ClearWindowCache
        /// triggers.
        /// </summary>
        private static string versionCaption = null;

        /// <summary>
        /// Set by InvokeMessage; nothing in this class clears it.
        /// </summary>
        public static bool MessageShown { get; set; }

        /// <summary>
        /// Lazily creates the main window on first access, but only after IsAppLoaded is true.
        /// While CreateMainForm is running it returns null, so code reached during construction
        /// that reads MainForm gets null instead of starting a second creation.
        /// </summary>
        public static IMainFormMac MainForm
        {
            get
            {
                if (!IsAppLoaded || isCreatingMainForm)
                    return null;

                if (mainFormInstance == null)
                    mainFormInstance = CreateMainForm();

                return mainFormInstance;
            }
        }
        private static IMainFormMac mainFormInstance = null;
        private static bool isCreatingMainForm = false;
        /// <summary>
        /// The finally block clears the guard even if construction throws, so a later access can
        /// try again. MainFormCreated is set only on success.
        /// </summary>
        private static IMainFormMac CreateMainForm()
        {
            isCreatingMainForm = true;
            try
            {
                var main = Activator.CreateInstance(MainFormType) as IMainFormMac;
                MainFormCreated = true;
                return main;
            }
            finally
            {
                isCreatingMainForm = false;
            }
        }

        static bool isAppLoaded = false;
        /// <summary>
        /// Set only by InitialiseMainMenu through the private setter; both accessors lock
        /// lockSystemState.
        /// </summary>
        public static bool IsAppLoaded
        {
            get
            {
                lock (lockSystemState)
                {
                    return isAppLoaded;
                }
            }
            private set
            {
                lock (lockSystemState)
                {
                    isAppLoaded = value;
                }
            }
        }

        static bool appLoaded = false;
        /// <summary>
        /// A separate, publicly settable flag that uses the same lock. It is independent of
        /// IsAppLoaded.
        /// </summary>
        public static bool AppLoaded
        {
            get
            {
                lock (lockSystemState)
                {
                    return appLoaded;
                }
            }
            set
            {
                lock (lockSystemState)
                {
                    appLoaded = value;
                }
            }
        }

        public static Type MainFormType
        {
            get { return typeof(global::RemoteDesktopManager.MainWindowController); }
        }

        /// <summary>
        /// Reads the main form's theme through ThreadManager.InvokeAndReturn so that callers on any
        /// thread get the value from the UI side. It returns the default Theme when no main form
        /// exists.
        /// </summary>
        public static Theme CurrentTheme
        {
            get
            {
                return ThreadManager.InvokeAndReturn<Theme>(() =>
                {
                    var mainForm = MainForm;
                    return mainForm == null ? default(Theme) : mainForm.Theme;
                }, false, false);
            }
        }

        /// <summary>
        /// Built once from the edition label and application version, with an extra suffix for beta
        /// registrations. It stays cached until ClearWindowCache resets it.
        /// </summary>
        public static string VersionCaption
        {
            get
            {
                if (string.IsNullOrEmpty(versionCaption))
                {
                    versionCaption = string.Format("", RegistrationService.CurrentEditionLabel, ApplicationManager.Version);

                    if (RegistrationService.IsBeta)
                        versionCaption += "";
                }

                return versionCaption;
            }
        }

        public static Guid AutoOpenDataSourceID { get; set; }

        public static bool AllPhasesInitialized { get; set; }

        public static bool DisablePromptGoOffline { get; set; }
        #endregion

        #region Public methods

        public static void ClearWindowCache()
        {
            versionCaption = null;
        }

        /// <summary>
        /// Activates the application if it is not active, optionally zooms the window when it is
        /// not already zoomed, and restores it if it is minimised, before making it key. It returns
        /// false only when owner is null.
        /// </summary>
        public static bool BringNSWindowToFrontEx(IMainForm owner, bool zoom)
        {
            if (owner == null) return false;

            if (!NSApplication.SharedApplication.Active)
                NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);

            NSWindowController cnt = owner as NSWindowController;

            if (zoom)
            {
                if (cnt != null && cnt.Window != null)
                {
                    if (cnt.Window.IsZoomed == false)
                    {
                        cnt.Window.Zoom(cnt);
                    }
                }
            }

            if (cnt != null && cnt.Window != null)
            {
                if (cnt.Window.IsMiniaturized)
                {
                    cnt.Window.Deminiaturize(cnt);
                }
            }

            cnt.Window.MakeKeyAndOrderFront(cnt);

            return true;
        }

        /// <summary>
        /// Returns null when the save is allowed. A null result yields the generic access-denied
        /// text. Otherwise the message starts from the specific validation error; when the error is
        /// not one of the three listed cases, it starts from the save mode: add, delete, or edit
        /// for every other mode.
        /// </summary>
        public static string CreateCanSaveErrorMessage(CanSaveResult canSaveResult, bool includeDetails = true)
        {
            if (canSaveResult == null)
            {
                return Properties.MsgResources.ShowAccessDenied;
            }

            if (!canSaveResult.Result)
            {
                String message = String.Empty;

                switch (canSaveResult.Error)
                {
                    case CanSaveResult.ValidationError.PropertyValueIsDifferentFromParentGroup:
                        message = Properties.MsgResources.AddingEntryToADifferentDepartmentIsNotAllowed;
                        break;
                    case CanSaveResult.ValidationError.HasAncestorWithInsufficientRoles:
                        message = Properties.MsgResources.ShowAccessDeniedInRoot;
                        break;
                    case CanSaveResult.ValidationError.CannotCreateVaultsAtRoot:
                        message = Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup;
                        break;
                    default:
                        switch (canSaveResult.Mode)
                        {
                            case SaveMode.New:
                                message = Properties.MsgResources.ShowAccessDeniedAdd;
                                break;
                            case SaveMode.Delete:
                                message = Properties.MsgResources.ShowAccessDeniedDelete;
                                break;
                            default:
                                message = Properties.MsgResources.ShowAccessDeniedEdit;
                                break;
                        }

                        // Reached only through the default branch. For example, a Delete attempt
                        // with MissingUserSecurityRolesInGroup yields the delete-denied text, a
                        // newline, the missing-role text and another newline.
                        if (canSaveResult.Error == CanSaveResult.ValidationError.MissingUserSecurityRolesInGroup)
                        {
                            message += Environment.NewLine + Properties.MsgResources.YouDontHaveTheRightInUserSecurity + Environment.NewLine;
                        }
                        break;
                }

                // Whatever the error, the denied group name and then the missing security group
                // names are appended, each on its own line, when present.
                if (!String.IsNullOrEmpty(canSaveResult.DeniedGroupName))
                {
                    message += Environment.NewLine + String.Format(Properties.MsgResources.UnableToSaveInGroup, canSaveResult.DeniedGroupName);
                }

                // The emptiness check is made on MissingSecurityGroups, while the appended text
                // comes from MissingSecurityGroupNames.
                if (!ArrayUtils.IsNullOrEmpty(canSaveResult.MissingSecurityGroups))
                {
                    message += Environment.NewLine + StringUtils.Concat(canSaveResult.MissingSecurityGroupNames, Environment.NewLine);
                }

                return message;
            }
            return null;
        }

        /// <summary>
        /// Connection images and the context, main and embedded menu managers are created first.
        /// IsAppLoaded is set next, which allows MainForm to be created. Only then is the main menu
        /// decorator initialised, so it runs when MainForm is available.
        /// </summary>
        public static void InitialiseMainMenu()
        {
            // Load all the images used within a connection
            ImageManager.LoadConnectionImages();


            // Load context menu
            ContextMenuManager = new SessionMenuManager(SessionMenuMode.Normal);

            // Load menu
            MainMenuManager = new MainMenuManager();

            // Load embedded menu
            EmbeddedMenuManager = new EmbeddedMenuManager();

            IsAppLoaded = true;
            DecoratorManager.MainMenuControlDecorator.Initialize();
        }

        /// <summary>
        /// Does nothing for a null box. Without a colour it uses the window background and always
        /// removes the border. Label mode hides the title; otherwise the title uses an 18-point
        /// bold font, falling back to the system font of that size.
        /// </summary>
        public static void SetGroupBoxSettings(NSBox customFlyout, NSColor override_color = null, bool useLabelInsteadOfDefaultTitle = false)
        {
            if (customFlyout == null)
                return;

            if (override_color == null)
            {
                override_color = NSColor.WindowBackground;
            }

            customFlyout.BorderColor = override_color;
            customFlyout.BorderType = NSBorderType.NoBorder;

            if (useLabelInsteadOfDefaultTitle)
            {
                customFlyout.TitlePosition = NSTitlePosition.NoTitle;
                customFlyout.Title = "Label";
            }
            else
            {
                var boldFont = FontHelper.GetFont(FontHelper.BoldFontName, 18);

                customFlyout.TitleFont = boldFont ?? NSFont.SystemFontOfSize(18);
            }
        }

        /// <summary>
        /// Non-positive values return at once, and under one second sleeps once. Longer waits sleep
        /// in whole seconds, checking between seconds whether the application is exiting. The
        /// remainder is dropped: 2500 ms gives two one-second sleeps.
        /// </summary>
        public static void Wait(int milliseconds)
        {
            if (milliseconds <= 0)
                return;

            if (milliseconds < 1000)
            {
                Thread.Sleep(milliseconds);
                return;
            }

            int seconds = milliseconds / 1000;

            for (int i = 0; i < seconds; i++)
            {
                Thread.Sleep(1000);

                if (ApplicationManager.IsExiting)
                    return;
            }
        }

        /// <summary>
        /// Null or empty becomes an empty string. Unless case-sensitive filtering is enabled,
        /// values are upper-cased, so "abc" becomes "ABC" and matches a filter normalised the same
        /// way.
        /// </summary>
        public static string NormalizeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            if (OptionManager.Options.CaseSensitiveFilter)
                return value;

            return value.ToUpper();
        }

        /// <summary>
        /// Only connection values are normalised here, so filter must already have been passed
        /// through NormalizeFilterValue. An empty filter matches every connection.
        /// </summary>
        private static bool IsMatchingFilter(Connection connection, string filter)
        {
            if (string.IsNullOrEmpty(filter))
                return true;

            var options = OptionManager.Options;

            // Shortcuts are excluded unless the option allows them, but a shortcut root is always
            // checked.
            if (!options.IncludeShortcutsInFilter && connection.IsShortcut && !connection.IsShortcutRoot)
                return false;

            Func<string, bool> matches = value => NormalizeFilterValue(value).Contains(filter);

            // Fields are tested in a fixed order, and the first match returns true. The name is
            // always searched; every other field is searched only when its option is on.
            if (matches(connection.NameFormatted))
                return true;

            if (options.IncludeTypeInFilter && matches(connection.ConnectionTypeName))
                return true;

            if (options.IncludeGroupInFilter && matches(connection.GroupMain))
                return true;

            if (options.IncludeHostInFilter && (matches(connection.Host) || matches(connection.HostExtended)))
                return true;

            if (options.IncludeKeywordInFilter && matches(connection.MetaInformation.Keywords))
                return true;

            if (options.IncludeContactNameInFilter && (matches(connection.MetaInformation.FirstName) || matches(connection.MetaInformation.LastName)))
                return true;

            if (options.IncludeCustomerNumberInFilter && matches(connection.MetaInformation.CustomerNumber))
                return true;

            if (options.IncludeAddressInFilter && matches(connection.MetaInformation.Address))
                return true;

            if (options.IncludeCityInFilter && matches(connection.MetaInformation.City))
                return true;

            if (options.IncludeCompanyInFilter && matches(connection.MetaInformation.Company))
                return true;

            if (options.IncludeCountryInFilter && matches(connection.MetaInformation.Country))
                return true;

            if (options.IncludeEmailInFilter && matches(connection.MetaInformation.Email))
                return true;

            if (options.IncludeUserNameInFilter && matches(ConnectionManager.ExtractUserName(connection, false)))
                return true;

            if (options.IncludeDomainInFilter && matches(ConnectionManager.ExtractDomain(connection, false)))
                return true;

            if (options.IncludeFaxInFilter && matches(connection.MetaInformation.Fax))
                return true;

            if (options.IncludePhoneInFilter && matches(connection.MetaInformation.Phone))
                return true;

            if (options.IncludeWorkPhoneInFilter && matches(connection.MetaInformation.WorkPhone))
                return true;

            if (options.IncludeCellInFilter && matches(connection.MetaInformation.Cell))
                return true;

            if (options.IncludeStateInFilter && matches(connection.MetaInformation.State))
                return true;

            if (options.IncludeZipCodeInFilter && matches(connection.MetaInformation.ZipCode))
                return true;

            // The description is the last check. When it is enabled, its result decides the
            // outcome directly, testing the plain text and then the RTF text.
            if (options.IncludeDescriptionInFilter)
                return matches(connection.Description) || matches(connection.DescriptionRtf);

            return false;
        }

        #endregion
    }
}

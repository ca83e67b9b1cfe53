/*
 * Drives the main window's status bar: the entry count, username, license and version labels, the
 * pane and input-grab toggles, the search entry, the feedback button, and a loading message with a
 * spinner. The Refresh and SetControlStates methods copy state from OptionManager.Options and the
 * engine onto the controls. While they do this they detach the Toggled handlers, so syncing the
 * controls never calls back into FrmMain. In the other direction, the event handlers write user
 * changes into the options and ask FrmMain to re-layout or re-filter. Typing in the search box is
 * debounced by a 500 ms timer unless filtering happens only on Enter. The loading-message methods
 * re-invoke themselves on the main thread when called from elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Client.Helpers;
using Client.Interfaces;
using Client.Menus;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Application = Gtk.Application;
using Image = Gtk.Image;
using Properties = Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls
{
    public class RDMStatusBar : Statusbar, IActionButtonDisplay
    {
        [UI] private readonly Gtk.Button butMessage = null;
        [UI] private readonly Gtk.Button butOffline = null;
        [UI] private readonly Gtk.Button butOnline = null;
        [UI] private readonly Gtk.Button butSearchMenu = null;
        [UI] private readonly Gtk.Button butUserFeedback = null;
        
        [UI] private readonly Gtk.Image imgGrabKey = null;
        [UI] private readonly Gtk.Image imgSurvey = null;
        [UI] private readonly Gtk.Label lblIsLicensed = null;
        [UI] private readonly Gtk.Label lblVersion = null;
        [UI] private readonly Gtk.Label lblItemCount = null;
        [UI] private readonly Gtk.Label lblUsername = null;
        [UI] private readonly Gtk.Separator separatorUserFeedback = null;
        
        [UI] private readonly Gtk.ToggleButton butToggleMenu = null;
        [UI] private readonly Gtk.ToggleButton butToggleNavigation = null;
        [UI] private readonly Gtk.ToggleButton butToggleGrabKey = null;
        
        [UI] private readonly Gtk.Entry txtSearchEntry = null;
        
        [UI] private readonly Gtk.Menu menuStatusBar = null;
        [UI] private readonly Gtk.CheckMenuItem mnuShowStatusBar = null;
        [UI] private readonly Gtk.CheckMenuItem mnuShowEntryCount = null;
        [UI] private readonly Gtk.CheckMenuItem mnuShowUsername = null;
        [UI] private readonly Gtk.CheckMenuItem mnuShowVersion = null;

        [UI] private readonly Gtk.Spinner loadingSpinner = null;
        
        /// <summary>
        /// Set once the user opens the feedback notification without cancelling. After that the
        /// overlay is no longer drawn on the feedback icon, and no code in this class clears the
        /// flag.
        /// </summary>
        private bool hideFeedbackButtonOverlay;
        /// <summary>
        /// True while the menu check items are being set from the stored options. Each layout
        /// toggled handler returns early while it is set, so loading values does not save options
        /// or re-layout the main form.
        /// </summary>
        private bool disableLayoutUpdate;
        /// <summary>
        /// Holds the context id and message id of the pushed loading message, or null when none is
        /// shown. Both ids are needed to remove exactly that message from the status bar stack.
        /// </summary>
        private (uint, uint)? loadingMessage;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// SearchTimer_Tick marshals the filter call to the UI thread.
        /// </summary>
        private readonly Timer searchTimer;
        
        public RDMStatusBar() : this(BuilderHelper.CreateBuilder())
        {
        }

        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

        /// <summary>
        /// The builder's root widget becomes this status bar. Autoconnect fills the [UI] fields and
        /// so has to run before translation, the context-menu hookup and the child reordering
        /// below.
        /// </summary>
        private RDMStatusBar(Builder builder) : base(BuilderHelper.GetRootWidget(builder))
        {
            builder.Autoconnect(this);

            WidgetUtils.Translate(this);
            WidgetUtils.Translate(this.menuStatusBar);
            
            WidgetUtils.SetContextMenu(this, this.menuStatusBar);
            
            this.ReorderChild(this.Children[0], 1);
            this.Margin = 0; // don't let the GTK theme add our desired padding on 4 sides
            this.butMessage.StyleContext.RemoveClass("pinkBackground"); 
            
            // These two buttons are not refreshed on their own; RefreshActionButtons updates them
            // through the action states attached here.
            this.ActionButtons.Add(new ActionButton(this.butOffline, true) { ActionState = ActionStateManager.GoOfflineState });
            this.ActionButtons.Add(new ActionButton(this.butOnline, true) { ActionState = ActionStateManager.GoOnlineState });
            
            // A 500 ms debounce window: OnSearchChanged restarts the timer on each edit, so the
            // filter runs only after typing pauses for that long.
            this.searchTimer = new Timer(500);
            this.searchTimer.Elapsed += this.SearchTimer_Tick;

            // The guard flag keeps the toggled handlers from saving options while the check items
            // take their starting values.
            disableLayoutUpdate = true;
            mnuShowStatusBar.Active = OptionManager.Options.ShowStatusBar;
            mnuShowUsername.Active = !OptionManager.Options.HideUsernameLabel;
            mnuShowVersion.Active = !OptionManager.Options.HideVersionLabel;
            mnuShowEntryCount.Active = !OptionManager.Options.HideEntryCountLabel;
            disableLayoutUpdate = false;
        }

        public IConnectionSource Source { get; }

        /// <summary>
        /// First updates the action buttons for the main form. Then each toggle is set from the
        /// options with its handler detached, because setting Active raises Toggled and would
        /// otherwise call FrmMain.ToggleNavigation or ToggleMenu and flip the pane a second time.
        /// The grab icon is picked here from Active because OnGrabKeyToggled does not run during
        /// this sync.
        /// </summary>
        public void RefreshActionButtons(ConnectionControlStates states)
        {
            this.ActionButtons.ForEach(button => button.SetControlState(UIManager.FrmMain, states));
            this.butToggleNavigation.Toggled -= this.OnToggleNavigation;
            
            this.butToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            this.butToggleNavigation.TooltipText = OptionManager.Options.ShowSessionSectionPane ? Properties.UIResources.lblHideNavigationPane : Properties.UIResources.mnuShowNavigation;
            
            this.butToggleNavigation.Toggled += this.OnToggleNavigation;
            
            this.butToggleMenu.Toggled -= this.OnToggleTopPane;
            this.butToggleMenu.Active = OptionManager.Options.ShowTopSectionPane;
            this.butToggleMenu.Toggled += this.OnToggleTopPane;
        
            this.butToggleGrabKey.Toggled -= this.OnGrabKeyToggled;
            this.butToggleGrabKey.Active = OptionManager.Options.GrabInput;
            this.imgGrabKey.Pixbuf = this.butToggleGrabKey.Active ? ImageResources.GetSvgSmallImage(SvgNames.Grab) : ImageResources.GetSvgSmallImage(SvgNames.GrabOff);
            this.butToggleGrabKey.Toggled += this.OnGrabKeyToggled;
        }

        /// <summary>
        /// engine.DataSource is read first, so engine must not be null. The label is chosen by
        /// priority: trial text in upper case, then a registration label if one exists, then the
        /// free text for a personal data source, then empty while the UI is not ready, and
        /// otherwise the no-enterprise-license text. For example, a non-trial install with no
        /// registration label on a personal data source shows the free text.
        /// </summary>
        public void RefreshLicenseLabel(ConnectionEngine engine)
        {
            var dataSource = engine.DataSource;

            if (RegistrationManager.IsTrial)
		    {
			    this.lblIsLicensed.Text = Properties.UIResources.lblTrial.ToUpperInvariant();
		    }
		    else if (RegistrationManager.GetRegistrationLabel(engine, out var text))
		    {
			    this.lblIsLicensed.Text = text;
		    }
            else if (dataSource != null && dataSource.DataSourceUsage == DataSourceUsage.Personal)
            {
                this.lblIsLicensed.Text = Properties.UIResources.lblFree;
            }
            else if (!UIManager.Ready)
		    {
			    this.lblIsLicensed.Text = String.Empty;
		    }
		    else
		    {
			    this.lblIsLicensed.Text = Properties.UIResources.lblNoEnterpriseLicenseFound;
		    }
        }
        
        public void RefreshUserFeedbackButton()
        {
            // With no feedback available, both the separator and the button are hidden and nothing
            // else is updated.
            var feedbackList = UserFeedbackManager.GetAvailableFeedbackEntities();

            if (feedbackList == null || feedbackList.IsEmpty())
            {
                 this.separatorUserFeedback.Visible = this.butUserFeedback.Visible = false;
                 return;
            }

            // The tooltip names only the first entity's type, in lower case.
            this.butUserFeedback.TooltipText =
                string.Format(Properties.MsgResources.ANewXIsAvailable, feedbackList[0]?.Type.ToLower());

            Image image = new Image(ImageResources.GetSvgSmallImage(SvgNames.Feedback));

            if (!this.hideFeedbackButtonOverlay)
            {
                // The overlay is drawn in the Online palette only until the user has opened the
                // notification once.
                var imageOverlay = ImageResources.GetSvgSmallImage(SvgNames.RecordingOverlay, ImagePaletteType.Online).ToPixbuf();

                if (imageOverlay != null)
                {
                    // Composite draws into its destination, so the overlay goes onto a copy rather
                    // than onto the pixbuf returned by the resource lookup. It is drawn at full
                    // size with scale 1.0 and overall alpha 255.
                    image.Pixbuf = image.Pixbuf.Copy();
                    imageOverlay.Composite(image.Pixbuf, 0, 0, image.Pixbuf.Width, image.Pixbuf.Height, 0, 0, 1.0, 1.0, InterpType.Nearest, 255);
                }
            }

            this.imgSurvey.Pixbuf = image.Pixbuf;
        }
        
        public void RefreshSearchUI(ViewMode viewMode)
        {
            // The search text is cleared on every view change, so a filter typed in one view does
            // not carry into the next.
            this.txtSearchEntry.Text = string.Empty;
            
            // RemoteInformation and Inventory turn search off entirely. QuickConnect, Tunnel and
            // Documents allow text search but hide the search menu. Every other view enables both.
            switch (viewMode)
            {
                case ViewMode.RemoteInformation:
                case ViewMode.Inventory:
                    this.txtSearchEntry.Sensitive = false;
                    this.butSearchMenu.Visible = false;
                    this.butSearchMenu.Sensitive = false;
                    break;

                case ViewMode.QuickConnect:
                case ViewMode.Tunnel:
                case ViewMode.Documents:
                    this.butSearchMenu.Visible = false;
                    this.butSearchMenu.Sensitive = false;
                    this.txtSearchEntry.Sensitive = true;
                    break;

                default:
                    this.butSearchMenu.Visible = true;
                    this.butSearchMenu.Sensitive = true;
                    this.txtSearchEntry.Sensitive = true;
                    break;
            }
        }
        
        public void RestoreLayout()
        {
            // Sets both pane toggles to the stored options, with handlers detached
            // so FrmMain is not toggled.
            this.butToggleMenu.Toggled -= this.OnToggleTopPane;
            this.butToggleMenu.Active = OptionManager.Options.ShowTopSectionPane;
            this.butToggleMenu.Toggled += this.OnToggleTopPane;
            
            this.butToggleNavigation.Toggled -= this.OnToggleNavigation;
            this.butToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            this.butToggleNavigation.Toggled += this.OnToggleNavigation;
        }

        /// <summary>
        /// The count comes from the PAM vault when it is current, otherwise from the engine's
        /// stats, and stays 0 if neither applies. The count label is shown only when it is not
        /// hidden in the options, the engine is ready or offline, and the label text is non-empty.
        /// The version and license labels share one visibility flag, HideVersionLabel.
        /// </summary>
        public void SetControlStates(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var count = 0;
            
            if (PamVaultManager.IsCurrent)
            {
                count = PamVaultManager.Connections.Length;
            }
            else if (engine != null)
            {
                count = engine.Stats.EntryCount;
            }
            
            this.lblItemCount.Text = LocalizationManager.GetEntryCountLabel(count);
            this.lblItemCount.Visible = (!OptionManager.Options.HideEntryCountLabel && engine.IsReadyOrOffline && !string.IsNullOrEmpty(this.lblItemCount.Text));

            // A null engine or an empty user name leaves the label empty, and the check below then
            // hides it.
            this.lblUsername.Text = engine?.Context.User.CurrentLoggedUserName;
            this.lblUsername.Visible = (!OptionManager.Options.HideUsernameLabel && !string.IsNullOrEmpty(this.lblUsername.Text));

            RefreshLicenseLabel(engine);
            
            this.lblVersion.Text = ApplicationManager.Version;
            this.lblIsLicensed.Visible = this.lblVersion.Visible = !OptionManager.Options.HideVersionLabel;

            // The message button appears only when the data source supports messages, and its
            // tooltip shows the current message count.
            this.butMessage.Visible = engine?.DataSource.Message.IsSupported ?? false;
            this.butMessage.TooltipText = string.Format(Properties.UIResources.lblXMessages, DataSourceMessageManager.Messages.Length);
        }
        
        /// <summary>
        /// Re-reads the layout options into the menu check items under the same guard the
        /// constructor uses, so the toggled handlers do not save or re-layout.
        /// </summary>
        public void LoadLayoutSettings()
        {
            disableLayoutUpdate = true;
            mnuShowStatusBar.Active = OptionManager.Options.ShowStatusBar;
            mnuShowUsername.Active = !OptionManager.Options.HideUsernameLabel;
            mnuShowVersion.Active = !OptionManager.Options.HideVersionLabel;
            mnuShowEntryCount.Active = !OptionManager.Options.HideEntryCountLabel;
            disableLayoutUpdate = false;
        }
        
        /// <summary>
        /// Toggle flips the check item and emits its toggled signal, so the saving is left to the
        /// handler connected to that item.
        /// </summary>
        public void ToggleStatusBar()
        {
            this.mnuShowStatusBar.Toggle();
        }
        
        #region Evenements
        
        /// <summary>
        /// Updates the in-memory option and swaps the icon to match; this handler does not save the
        /// options itself.
        /// </summary>
        private void OnGrabKeyToggled(object sender, EventArgs args)
        {
            OptionManager.Options.GrabInput = this.butToggleGrabKey.Active;
            this.imgGrabKey.Pixbuf = this.butToggleGrabKey.Active
                ? ImageResources.GetSvgSmallImage(SvgNames.Grab)
                : ImageResources.GetSvgSmallImage(SvgNames.GrabOff);
        }

        /// <summary>
        /// Senders that are not a SearchEntry are ignored. The main form's filter text is updated
        /// on every change. When Enter-only filtering is off, stopping and then starting the timer
        /// restarts the 500 ms window. For example, three keystrokes 200 ms apart lead to a single
        /// ApplyFilter about 500 ms after the last one.
        /// </summary>
        private void OnSearchChanged(object sender, EventArgs args)
        {
            if (!(sender is SearchEntry entry))
            {
                return;
            }

            UIManager.FrmMain.Filter = entry.Text;

            if (!OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
            {
                this.searchTimer.Stop();
                this.searchTimer.Start();
            }
        }

        /// <summary>
        /// Enter applies the filter only in Enter-only mode; in the other mode the debounce timer
        /// already does it.
        /// </summary>
        private void OnSearchEnter(object sender, EventArgs args)
        {
            if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
            {
                ThreadManager.Invoke(() => UIManager.FrmMain.ApplyFilter());
            }
        }

        private void OnSearchMenu(object sender, EventArgs args)
        {
            var menu = new SearchMenu();
            menu.Popup();
        }
        
        private void OnMessageClicked(object sender, EventArgs args)
        {
            ActionManager.ShowMessages();
        }
        
        private void OnToggleTopPane(object sender, EventArgs args)
        {
            UIManager.FrmMain.ToggleMenu();
        }

        private void OnToggleNavigation(object sender, EventArgs args)
        {
            UIManager.FrmMain.ToggleNavigation();
        }

        private void OnUserFeedback(object sender, EventArgs args)
        {
            // On a development computer, Ctrl+click loads feedback from an XML file instead of
            // opening the notification, using only the first file chosen.
            if (SystemService.IsDevelopmentComputer && Kernel.UIService.ControlPressed)
            {
                Kernel.UIService.ShowOpenPanel(FilterConsts.XML_FILTER, false, files =>
                {
                    if (!files.IsNullOrEmpty())
                    {
                        UserFeedbackManager.LoadedUserFeedback = UserFeedbackManager.FromXml(System.IO.File.ReadAllText(files[0]));
                    }
                }, true, true);

                this.RefreshUserFeedbackButton();
                return;
            }

            var feedbackList = UserFeedbackManager.GetAvailableFeedbackEntities();
            var result = UIManager.ShowFeedbackNotification(feedbackList);

            // Cancel marks every listed feedback as consulted by adding its ID to the options,
            // then hides the button. Any other response keeps the button but drops the overlay.
            if (result == (int)ResponseType.Cancel)
            {
                foreach (var feedback in feedbackList)
                {
                    OptionManager.Options.ConsultedFeedbackIDList.Add(feedback.ID);
                }

                this.separatorUserFeedback.Visible = this.butUserFeedback.Visible = false;
            }
            else
            {
                hideFeedbackButtonOverlay = true;
            }

            this.RefreshUserFeedbackButton();
        }

        #endregion

        #region Method

        /// <summary>
        /// Stopping the timer first makes it fire once per typing pause instead of repeating. The
        /// filter is applied on the UI thread because Elapsed arrives on a pool thread.
        /// </summary>
        private void SearchTimer_Tick(object sender, EventArgs args)
        {
            searchTimer.Stop();
            ThreadManager.Invoke(() => UIManager.FrmMain.ApplyFilter());
        }

        /// <summary>
        /// This handler and the three below it share one pattern: copy the check state into the
        /// options (inverted for the Hide options), save, and ask the main form to re-layout. They
        /// are skipped while disableLayoutUpdate is set.
        /// </summary>
        public void OnShowStatusBarToggled(object sender, EventArgs args)
        {
            if (this.disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.ShowStatusBar = this.mnuShowStatusBar.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        private void OnShowEntryCountToggled(object sender, EventArgs args)
        {
            if (this.disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.HideEntryCountLabel = !this.mnuShowEntryCount.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        private void OnShowUsernameToggled(object sender, EventArgs args)
        {
            if (this.disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.HideUsernameLabel = !this.mnuShowUsername.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        private void OnShowVersionToggled(object sender, EventArgs args)
        {
            if (this.disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.HideVersionLabel = !this.mnuShowVersion.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        #endregion
        
        #region ProgressBar

        /// <summary>
        /// Calls from a non-UI thread are re-posted to the main thread. When no message is stored,
        /// only the spinner is hidden and stopped.
        /// </summary>
        public void ClearLoadingMessage()
        {
            if (!ThreadManager.IsMainThread)
            {
                ThreadManager.Invoke(() => ClearLoadingMessage());
                return;
            }

            if (this.loadingMessage.HasValue)
            {
                Remove(loadingMessage.Value.Item1, this.loadingMessage.Value.Item2);
                loadingMessage = null;
            }

            this.loadingSpinner.Visible = false;
            this.loadingSpinner.Stop();
        }

        /// <summary>
        /// The previous loading message is removed before the new one is pushed, so messages
        /// replace each other instead of stacking. The context id comes from the message text, and
        /// the pair of ids is kept so ClearLoadingMessage can remove it later.
        /// </summary>
        public void ShowLoadingMessage(string message)
        {
            if (!ThreadManager.IsMainThread)
            {
                ThreadManager.Invoke(() => ShowLoadingMessage(message));
                return;
            }
            
            if (this.loadingMessage.HasValue)
            {
                Remove(this.loadingMessage.Value.Item1, this.loadingMessage.Value.Item2);
            }

            uint ctx = GetContextId(message);
            uint messageId = Push(ctx, message);

            loadingMessage = (ctx, messageId);

            var box = MessageArea as Box;
            // The spinner is added to the message area only if that area has no Spinner child yet,
            // so repeated calls do not add it again.
            if (box != null && box.GetFirstChildOfType<Spinner>() == null)
            {
                box.Add(loadingSpinner);
            }
            
            loadingSpinner.Visible = true;
            loadingSpinner.Start();
        }

        #endregion
    }
}

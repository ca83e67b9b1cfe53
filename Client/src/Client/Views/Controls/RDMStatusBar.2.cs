/*
 * Status bar of the main window that shows the entry count, user name, licence state and version.
 * It also hosts the search entry, pane and input-grab toggles, offline/online action buttons, a
 * messages button, a feedback button and a loading message with spinner. Refresh methods read
 * OptionManager.Options and the current engine and push the results into the widgets. Typing sets
 * the main form's filter at once and applies it after 500 ms without further changes, or on Enter
 * when that option is on. Toggles and menu items are set from options with handlers detached or
 * muted, so restoring state writes nothing back.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Client.Utils;

using Gdk;

using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client.Views.Controls
{
    public class RDMStatusBar : CustomStatusBar, Interfaces.IActionButtonDisplay
    {
        [UI] private readonly Button butMessage = null;
        [UI] private readonly Button butOffline = null;
        [UI] private readonly Button butOnline = null;
        [UI] private readonly Button butSearchMenu = null;
        [UI] private readonly Button butUserFeedback = null;
        [UI] private readonly Image imgGrabKey = null;
        [UI] private readonly Image imgSurvey = null;
        [UI] private readonly Label lblIsLicensed = null;
        [UI] private readonly Label lblVersion = null;
        [UI] private readonly Label lblItemCount = null;
        [UI] private readonly Label lblUsername = null;
        [UI] private readonly Separator separatorUserFeedback = null;
        [UI] private readonly ToggleButton butToggleMenu = null;
        [UI] private readonly ToggleButton butToggleNavigation = null;
        [UI] private readonly ToggleButton butToggleGrabKey = null;
        [UI] private readonly Entry txtSearchEntry = null;
        [UI] private readonly Menu menuStatusBar = null;
        [UI] private readonly CheckMenuItem mnuShowStatusBar = null;
        [UI] private readonly CheckMenuItem mnuShowEntryCount = null;
        [UI] private readonly CheckMenuItem mnuShowUsername = null;
        [UI] private readonly CheckMenuItem mnuShowVersion = null;
        [UI] private readonly Spinner loadingSpinner = null;

        /// <summary>
        /// Set once the feedback notification closes with any response but Cancel; from then on
        /// RefreshUserFeedbackButton draws the plain icon without the recording overlay. Nothing
        /// here sets it back to false.
        /// </summary>
        private bool hideFeedbackButtonOverlay;

        /// <summary>
        /// Holds the offline and online buttons, each bound to its action state;
        /// RefreshActionButtons updates them all together.
        /// </summary>
        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

        public RDMStatusBar() : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Controls/RDMStatusBar.cs")
        {
            menuStatusBar.Translate();
            this.SetContextMenu(menuStatusBar);
            this.ReorderChild(Children[0], 1);
            this.Margin = 0;
            this.butMessage.StyleContext.RemoveClass("pinkBackground");

            ActionButtons.Add(new ActionButton(butOffline) {ActionState = ActionStateManager.GoOfflineState});
            ActionButtons.Add(new ActionButton(butOnline) {ActionState = ActionStateManager.GoOnlineState});
            
            // Debounce timer for the search: each change restarts it, and its tick applies the
            // filter 500 ms after the last change.
            searchTimer = new Timer(500);
            searchTimer.Elapsed += SearchTimer_Tick;

            // While disableLayoutUpdate is true the menu Toggled handlers return early, so setting
            // the check items from the options neither saves options nor updates the layout.
            disableLayoutUpdate = true;

            this.mnuShowStatusBar.Active = OptionManager.Options.ShowStatusBar;
            this.mnuShowUsername.Active = !OptionManager.Options.HideUsernameLabel;
            this.mnuShowVersion.Active = !OptionManager.Options.HideVersionLabel;
            this.mnuShowEntryCount.Active = !OptionManager.Options.HideEntryCountLabel;
            disableLayoutUpdate = false;
        }

        public IConnectionSource Source { get; }

        public void RefreshActionButtons()
        {
            // One ConnectionControlStates, built from the main form's tree source, is shared by
            // every action button.
            var states = new ConnectionControlStates(((IMainForm)UIManager.FrmMain).TreeSource, null);
            this.ActionButtons.ForEach(button => button.SetControlState(((IMainForm)UIManager.FrmMain).TreeSource, states));

            // Each toggle is set with its handler detached, so reflecting the saved option does
            // not call ToggleNavigation or ToggleMenu, or rewrite GrabInput.
            this.butToggleNavigation.Toggled -= this.OnToggleNavigation;
            this.butToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            // The tooltip names what the next click does: hide when the pane is shown, show when
            // it is hidden.
            this.butToggleNavigation.TooltipText = OptionManager.Options.ShowSessionSectionPane ? UIResources.lblHideNavigationPane : UIResources.mnuShowNavigation;
            this.butToggleNavigation.Toggled += this.OnToggleNavigation;

            this.butToggleMenu.Toggled -= this.OnToggleTopPane;
            this.butToggleMenu.Active = OptionManager.Options.ShowTopSectionPane;
            this.butToggleMenu.Toggled += this.OnToggleTopPane;

            this.butToggleGrabKey.Toggled -= this.OnGrabKeyToggled;
            this.butToggleGrabKey.Active = OptionManager.Options.GrabInput;
            this.imgGrabKey.Pixbuf = this.butToggleGrabKey.Active
                ? ImageResources.RibbonGrabSmall
                : ImageResources.RibbonGrabOffSmall;
            this.butToggleGrabKey.Toggled += this.OnGrabKeyToggled;
        }

        public void RefreshLicenseLabel()
        {
            string licenseText;

            // Checks run in order and the first match wins. A trial shows the upper-cased trial
            // label even if other conditions hold. A non-enterprise install with a personal data
            // source shows lblFree. A null data source falls through to
            // lblNoEnterpriseLicenseFound.
            if (RegistrationManager.IsTrial)
            {
                licenseText = UIResources.lblTrial.ToUpperInvariant();
            }
            else if (RegistrationManager.IsRegisteredEnterprise())
            {
                licenseText = UIResources.lblIsLicensed;
            }
            else if (ConnectionManager.DataSource?.DataSourceUsage == DataSourceUsage.Personal)
            {
                licenseText = UIResources.lblFree;
            }
            else
            {
                licenseText = UIResources.lblNoEnterpriseLicenseFound;
            }

            lblIsLicensed.Text = licenseText;
        }

        public void RefreshUserFeedbackButton()
        {
            var feedbackEntities = UserFeedbackManager.GetAvailableFeedbackEntities();

            // A null or empty list hides the button and its separator; the other branch only
            // updates the tooltip and the icon.
            if (feedbackEntities == null || feedbackEntities.IsEmpty())
            {
                this.separatorUserFeedback.Visible = this.butUserFeedback.Visible = false;
            }
            else
            {
                this.butUserFeedback.TooltipText = 
                    string.Format(MsgResources.ANewXIsAvailable, feedbackEntities[0]?.Type.ToLower());
                
                var image = new Image(ImageResources.RibbonFeedbackSmall);

                if (!this.hideFeedbackButtonOverlay)
                {
                    // Copy gives a new pixbuf, so the overlay is not drawn into the resource
                    // image. Composite then blends the overlay onto it at the top-left corner,
                    // unscaled, with full alpha and nearest-neighbour sampling.
                    if (ImageResources.RecordingOverlaySmall.ToPixbuf() is { } recordOverlayPixbuf)
                    {
                        image.Pixbuf = image.Pixbuf.Copy();
                        recordOverlayPixbuf.Composite(image.Pixbuf, 0, 0,
                            image.Pixbuf.Width, image.Pixbuf.Height, 0,0,1,1, InterpType.Nearest, 255);
                    }
                }

                this.imgSurvey.Pixbuf = image.Pixbuf;
            }
        }

        /// <summary>
        /// Every view except Launcher clears the search text on switch; Cards also disables the
        /// entry, and Hosts, List, Notes and Tree enable it again.
        /// </summary>
        public void RefreshSearchUI(ViewMode viewMode)
        {
            // View modes not listed leave the search UI unchanged. Launcher keeps the current
            // search text and entry state, and shows the search menu button disabled.
            switch (viewMode)
            {
                case ViewMode.Cards:
                    this.txtSearchEntry.Text = string.Empty;
                    this.txtSearchEntry.Sensitive = false;
                    this.butSearchMenu.Visible = false;
                    this.butSearchMenu.Sensitive = false;
                    break;
                case ViewMode.Hosts:
                    this.txtSearchEntry.Text = string.Empty;
                    this.txtSearchEntry.Sensitive = true;
                    this.butSearchMenu.Visible = true;
                    this.butSearchMenu.Sensitive = true;
                    break;
                case ViewMode.Launcher:
                    this.butSearchMenu.Visible = true;
                    this.butSearchMenu.Sensitive = false;
                    break;
                case ViewMode.List:
                    this.txtSearchEntry.Text = string.Empty;
                    this.txtSearchEntry.Sensitive = true;
                    this.butSearchMenu.Visible = false;
                    this.butSearchMenu.Sensitive = false;
                    break;
                case ViewMode.Notes:
                    this.txtSearchEntry.Text = string.Empty;
                    this.txtSearchEntry.Sensitive = true;
                    this.butSearchMenu.Visible = true;
                    this.butSearchMenu.Sensitive = true;
                    break;
                case ViewMode.Tree:
                    this.txtSearchEntry.Text = string.Empty;
                    this.txtSearchEntry.Sensitive = true;
                    this.butSearchMenu.Visible = true;
                    this.butSearchMenu.Sensitive = true;
                    break;
            }
        }

        /// <summary>
        /// This sets each toggle to the saved pane option, with handlers detached so no pane is
        /// toggled.
        /// </summary>
        public void RestoreLayout()
        {
            // Restore the visible state if needed.
            this.butToggleMenu.Toggled -= this.OnToggleTopPane;
            this.butToggleMenu.Active = OptionManager.Options.ShowTopSectionPane;
            this.butToggleMenu.Toggled += this.OnToggleTopPane;

            this.butToggleNavigation.Toggled -= this.OnToggleNavigation;
            this.butToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            this.butToggleNavigation.Toggled += this.OnToggleNavigation;
        }

        public void SetControlStates()
        {
            var count = 0;

            var engine = EngineCurrencyManager.CurrentUIEngine;

            // The count comes from the PAM vault's connections when it is current, otherwise from
            // the UI engine's stats, and stays 0 when there is no engine.
            if (PamVaultManager.IsCurrent)
            {
                count = PamVaultManager.Connections.Length;
            }
            else if (engine != null)
            {
                count = engine.Stats.EntryCount;
            }

            this.lblItemCount.Text = LocalizationManager.GetEntryCountLabel(count);
            // The label shows only when the option allows it, the data source is ready or offline,
            // and the localized text is not empty.
            this.lblItemCount.Visible = !OptionManager.Options.HideEntryCountLabel && DataSourceManager.IsReadyOrOffline && !string.IsNullOrEmpty(this.lblItemCount.Text);

            // With no engine the text is null, and the next line then hides the label.
            this.lblUsername.Text = engine?.Context.User.CurrentLoggedUserName;
            this.lblUsername.Visible = !OptionManager.Options.HideUsernameLabel && !string.IsNullOrEmpty(this.lblUsername.Text);

            this.RefreshLicenseLabel();
            this.lblVersion.Text = ApplicationManager.Version;

            // The licence label follows the version option; it has no setting of its own.
            this.lblIsLicensed.Visible = this.lblVersion.Visible = !OptionManager.Options.HideVersionLabel;
            
            // Hidden when there is no current engine or its data source does not support messages;
            // the tooltip counts the messages that DataSourceMessageManager holds.
            this.butMessage.Visible = EngineCurrencyManager.CurrentUIEngine?.DataSource.Message.IsSupported ?? false;
            this.butMessage.TooltipText = string.Format(UIResources.lblXMessages, DataSourceMessageManager.Messages.Length);
        }

        public void LoadLayoutSettings()
        {
            // Same guarded sequence as in the constructor.
            disableLayoutUpdate = true;
            
            this.mnuShowStatusBar.Active = OptionManager.Options.ShowStatusBar;
            this.mnuShowUsername.Active = !OptionManager.Options.HideUsernameLabel;
            this.mnuShowVersion.Active = !OptionManager.Options.HideVersionLabel;
            this.mnuShowEntryCount.Active = !OptionManager.Options.HideEntryCountLabel;
            
            disableLayoutUpdate = false;
        }

        public void ToggleStatusBar()
        {
            // Toggling the check item runs OnShowStatusBarToggled, which saves ShowStatusBar and
            // updates the layout unless the guard is set.
            this.mnuShowStatusBar.Toggle();
        }

        private void OnGrabKeyToggled(object sender, EventArgs args)
        {
            // Stores the new state in the options and swaps the icon to match it.
            OptionManager.Options.GrabInput = this.butToggleGrabKey.Active;
            this.imgGrabKey.Pixbuf = this.butToggleGrabKey.Active
                ? ImageResources.RibbonGrabSmall
                : ImageResources.RibbonGrabOffSmall;
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            // Senders other than a SearchEntry are ignored.
            if (!(sender is SearchEntry searchEntry))
            {
                return;
            }
            ((IMainForm)UIManager.FrmMain).Filter = searchEntry.Text;

            // The filter text is already set above, and restarting the timer defers only
            // ApplyFilter. For example, typing "abc" quickly applies the filter once, 500 ms after
            // the "c".
            if (!OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
            {
                searchTimer.Stop();
                searchTimer.Start();
            }
        }

        private void OnSearchEnter(object sender, EventArgs args)
        {
            // We need to refresh even without timer updates
            if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
            {
                // ApplyFilter is queued through ThreadManager.Invoke; in timer mode Enter does
                // nothing here because the timer tick applies the filter.
                ThreadManager.Invoke(((IMainForm)UIManager.FrmMain).ApplyFilter);
            }
        }

        private void OnSearchMenu(object sender, EventArgs args)
        {
            var searchMenu = new Menus.SearchMenu();
            // A new SearchMenu is created and popped up on every click.
            searchMenu.Popup();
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
            // With Control held on a development computer, the click skips the notification. It
            // loads feedback from a chosen XML file into UserFeedbackManager.LoadedUserFeedback
            // and refreshes the button.
            if (SystemService.IsDevelopmentComputer && UIService.ControlPressed)
            {
                UIService.ShowOpenPanel(FilterConsts.XML_FILTER, false, files =>
                    {
                        // Only the first selected file is read; a null or empty selection changes
                        // nothing.
                        if (!ArrayUtils.IsNullOrEmpty(files))
                        {
                            UserFeedbackManager.LoadedUserFeedback =
                                UserFeedbackManager.FromXml(System.IO.File.ReadAllText(files[0]));
                        }
                    }
                );

                this.RefreshUserFeedbackButton();
                return;
            }

            var feedbackEntities = UserFeedbackManager.GetAvailableFeedbackEntities();

            // Cancel records every shown feedback ID in ConsultedFeedbackIDList and hides the
            // button and separator. Any other response keeps the button but drops its overlay from
            // then on.
            if (UIManager.ShowFeedbackNotification(feedbackEntities) == (int)ResponseType.Cancel)
            {
                foreach (var feedback in feedbackEntities)
                {
                    OptionManager.Options.ConsultedFeedbackIDList.Add(feedback.ID);
                }

                this.separatorUserFeedback.Visible = this.butUserFeedback.Visible = false;
            }
            else
            {
                this.hideFeedbackButtonOverlay = true;
            }

            this.RefreshUserFeedbackButton();
        }

        private void SearchTimer_Tick(object sender, EventArgs args)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the timer is stopped
            // here to avoid repeats and ApplyFilter is marshalled through ThreadManager.Invoke.
            searchTimer.Stop();
            ThreadManager.Invoke(((IMainForm)UIManager.FrmMain).ApplyFilter);
        }

        public void OnShowStatusBarToggled(object sender, EventArgs args)
        {
            // Returns while options are being loaded into the menu, so programmatic changes are
            // not saved back.
            if (disableLayoutUpdate)
            {
                return;
            }

            // Saves the option without waiting and asks the main form to update layout visibility.
            // The three label handlers below follow the same steps and store the inverse of Active
            // in their Hide options.
            OptionManager.Options.ShowStatusBar = this.mnuShowStatusBar.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        private void OnShowEntryCountToggled(object sender, EventArgs args)
        {
            if (disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.HideEntryCountLabel = !this.mnuShowEntryCount.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        private void OnShowUsernameToggled(object sender, EventArgs args)
        {
            if (disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.HideUsernameLabel = !this.mnuShowUsername.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        private void OnShowVersionToggled(object sender, EventArgs args)
        {
            if (disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.HideVersionLabel = !this.mnuShowVersion.Active;
            OptionManager.SaveOptions(false);
            UIManager.FrmMain.UpdateLayoutVisibility();
        }

        /// <summary>
        /// Context and message IDs of the pushed loading message, kept so it can be removed; null
        /// when none is shown.
        /// </summary>
        private (uint, uint)? loadingMessage;
        private readonly Timer searchTimer;
        /// <summary>
        /// True only while the menu items are being loaded from options; the Toggled handlers check
        /// it.
        /// </summary>
        private bool disableLayoutUpdate;

        public void ClearLoadingMessage()
        {
            // Calls from other threads re-run this method through ThreadManager.Invoke and return.
            if (!ThreadManager.IsMainThread)
            {
                ThreadManager.Invoke(ClearLoadingMessage);
                return;
            }

            if (loadingMessage.HasValue)
            {
                Remove(loadingMessage.Value.Item1, loadingMessage.Value.Item2);
                // A second call finds no stored message and only hides and stops the spinner.
                loadingMessage = null;
            }
            
            loadingSpinner.Visible = false;
            loadingSpinner.Stop();
        }

        /// <summary>
        /// A message still shown from an earlier call is removed before the new one is pushed.
        /// </summary>
        public void ShowLoadingMessage(string message)
        {
            if (!ThreadManager.IsMainThread)
            {
                // Calls from other threads re-run this method, with the same message, through
                // ThreadManager.Invoke and return.
                ThreadManager.Invoke(() => ShowLoadingMessage(message));
                return;
            }

            if (loadingMessage.HasValue)
            {
                Remove(loadingMessage.Value.Item1, loadingMessage.Value.Item2);
            }

            var contextId = GetContextId(message);
            // The context ID comes from the message text and Push returns the message ID. Both are
            // stored so that ClearLoadingMessage or the next call removes exactly this message.
            var messageId = Push(contextId, message);
            loadingMessage = (contextId, messageId);

            // The spinner is added to the message area only if it holds no Spinner yet, so
            // repeated calls do not add it twice.
            if (this.MessageArea is Box box && box.GetFirstChildOfType<Spinner>() == null)
            {
                box.Add(loadingSpinner);
            }

            loadingSpinner.Visible = true;
            loadingSpinner.Start();
        }
    }
}

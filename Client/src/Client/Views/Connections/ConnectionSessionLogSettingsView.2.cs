/*
 * Edits a connection's session log event settings through GTK widgets bound from a UI definition.
 * The constructor calls LoadSettings, which copies the flags in Connection.Events into check
 * buttons, fills the open, close and credential-view combos with LogsMode values, selecting the
 * stored ones, and then calls SetControlStates. Every toggle and combo-change handler calls
 * SetControlStates again. SaveInConnection reads the widgets back into a connection, turning each
 * combo's selection into a LogsMode and clearing that event's prompt flags when the mode is
 * Inherit.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    public partial class ConnectionSessionLogSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column index in each logs-mode combo model that holds the LogsMode value.
        /// </summary>
        private const int COMBO_BOX_VALUE = 1;

        #region UI Components

        /// <summary>
        /// These readonly fields are never assigned in this code; the Builder.Object attribute
        /// fills them from the UI definition.
        /// </summary>
        [Builder.Object] private readonly Box boxOpenLogs;
        [Builder.Object] private readonly Box boxCloseLogs;
        [Builder.Object] private readonly Label lblWarnIfAlreadyOpenedNotSupported;
        [Builder.Object] private readonly CheckButton chkWarnIfAlreadyOpened;
        [Builder.Object] private readonly CheckButton chkOpenCommentPrompt;
        [Builder.Object] private readonly CheckButton chkOpenCommentIsRequired;
        [Builder.Object] private readonly CheckButton chkOpenTicketNumberIsRequired;
        [Builder.Object] private readonly CheckButton chkCloseCommentPrompt;
        [Builder.Object] private readonly CheckButton chkCloseCommentIsRequired;
        [Builder.Object] private readonly CheckButton chkCloseTicketNumberIsRequired;
        [Builder.Object] private readonly CheckButton chkPromptForCommentOnCredentialsViewed;
        [Builder.Object] private readonly CheckButton chkCredentialsViewedCommentIsRequired;
        [Builder.Object] private readonly CheckButton chkCredentialsViewedTicketNumberIsRequired;
        [Builder.Object] private readonly ComboBox cbOpenLogsMode;
        [Builder.Object] private readonly ComboBox cbCloseLogsMode;
        [Builder.Object] private readonly ComboBox cbViewLogsMode;
        [Builder.Object] private readonly SizeGroup sgOpenLogs;
        [Builder.Object] private readonly SizeGroup sgCloseLogs;
        [Builder.Object] private readonly SizeGroup sgViewLogs;
        #endregion

        /// <summary>
        /// The base constructor runs first, so LoadSettings can already read this.Connection when
        /// it is called here.
        /// </summary>
        public ConnectionSessionLogSettingsView(Connection connection) : base(connection)
        {
            LoadSettings();
        }

        #region Private Property

        /// <summary>
        /// A combo with no active row reads as Inherit. Otherwise the value comes from column
        /// COMBO_BOX_VALUE of the selected row, which must hold a LogsMode for the cast to work.
        /// </summary>
        private LogsMode CurrentOpenLogsMode
        {
	        get
	        {
		        return cbOpenLogsMode.GetActiveIter(out TreeIter iter) 
			        ? (LogsMode)cbOpenLogsMode.Model.GetValue(iter, ConnectionSessionLogSettingsView.COMBO_BOX_VALUE)
			        : LogsMode.Inherit;
	        }
        }

        private LogsMode CurrentCloseLogsMode
        {
	        get
	        {
		        return cbCloseLogsMode.GetActiveIter(out TreeIter iter) 
			        ? (LogsMode)cbCloseLogsMode.Model.GetValue(iter, ConnectionSessionLogSettingsView.COMBO_BOX_VALUE)
			        : LogsMode.Inherit;
	        }
        }

        private LogsMode CurrentViewLogsMode
        {
	        get
	        {
		        return cbViewLogsMode.GetActiveIter(out TreeIter iter) 
			        ? (LogsMode)cbViewLogsMode.Model.GetValue(iter, ConnectionSessionLogSettingsView.COMBO_BOX_VALUE)
			        : LogsMode.Inherit;
	        }
        }

        #endregion
        

        #region Override Methods

        /// <summary>
        /// Every path returns true. Each event's mode is written before its dependent flags,
        /// because the flags are then chosen by that stored mode.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
	        connectionToSave.Events.WarnIfAlreadyOpened = chkWarnIfAlreadyOpened.Active;

	        connectionToSave.Events.OpenLogsMode = CurrentOpenLogsMode;
	        // With Inherit, the three open flags are saved as false whatever the check buttons
	        // show. A loaded connection that had them set therefore loses them once it is saved as
	        // Inherit.
	        if (connectionToSave.Events.OpenLogsMode == LogsMode.Inherit)
	        {
		        connectionToSave.Events.OpenCommentPrompt = false;
		        connectionToSave.Events.OpenCommentIsRequired = false;
		        connectionToSave.Events.TicketNumberIsRequiredOnOpen = false;
	        }
	        else
	        {
		        connectionToSave.Events.OpenCommentPrompt = chkOpenCommentPrompt.Active;
		        // A required flag is kept only when its check button is both checked and
		        // sensitive. A checked but insensitive button saves as false.
		        connectionToSave.Events.OpenCommentIsRequired = chkOpenCommentIsRequired.Active && chkOpenCommentIsRequired.Sensitive;
		        connectionToSave.Events.TicketNumberIsRequiredOnOpen = chkOpenTicketNumberIsRequired.Active && chkOpenTicketNumberIsRequired.Sensitive;
	        }

	        connectionToSave.Events.CloseLogsMode = CurrentCloseLogsMode;
	        // The close flags follow the same Inherit rule as the open ones.
	        if (connectionToSave.Events.CloseLogsMode == LogsMode.Inherit)
	        {
		        connectionToSave.Events.CloseCommentPrompt = false;
		        connectionToSave.Events.CloseCommentIsRequired = false;
		        connectionToSave.Events.TicketNumberIsRequiredOnClose = false;
	        }
	        else
	        {
		        connectionToSave.Events.CloseCommentPrompt = chkCloseCommentPrompt.Active;
		        connectionToSave.Events.CloseCommentIsRequired = chkCloseCommentIsRequired.Active && chkCloseCommentIsRequired.Sensitive;
		        connectionToSave.Events.TicketNumberIsRequiredOnClose = chkCloseTicketNumberIsRequired.Active && chkCloseTicketNumberIsRequired.Sensitive;
	        }

	        connectionToSave.Events.ViewLogsMode = CurrentViewLogsMode;
	        // The credential-view flags follow the same Inherit rule too.
	        if (connectionToSave.Events.ViewLogsMode == LogsMode.Inherit)
	        {
		        connectionToSave.Events.CredentialViewedPrompt = false;
		        connectionToSave.Events.CredentialViewedCommentIsRequired = false;
		        connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = false;
	        }
	        else
	        {
		        connectionToSave.Events.CredentialViewedPrompt = chkPromptForCommentOnCredentialsViewed.Active;
		        // Unlike open and close, these two flags depend on the prompt button being checked
		        // rather than on their own sensitivity. For example, comment-required checked with
		        // the prompt unchecked saves false.
		        connectionToSave.Events.CredentialViewedCommentIsRequired = chkCredentialsViewedCommentIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
		        connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = chkCredentialsViewedTicketNumberIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
	        }

	        return true;
        }

        #endregion

        #region Events

        private void LoadSettings()
        {
            // Only Inherit gets a custom label here. The same dictionary is passed to all three
            // combos, so Inherit reads the same in each.
            var inheritLocalization = new Dictionary<LogsMode, string>() { { LogsMode.Inherit, Daldevel.RemoteDesktopManager.Properties.UIResources.lblInherited } };

            // The check buttons take the raw stored flags, even when the stored mode is Inherit,
            // where saving would reset them.
            this.chkWarnIfAlreadyOpened.Active = this.Connection.Events.WarnIfAlreadyOpened;
            this.chkOpenCommentPrompt.Active = this.Connection.Events.OpenCommentPrompt;
            this.chkOpenCommentIsRequired.Active = this.Connection.Events.OpenCommentIsRequired;
            this.chkOpenTicketNumberIsRequired.Active = this.Connection.Events.TicketNumberIsRequiredOnOpen;
            // The stored OpenLogsMode is selected.
            this.cbOpenLogsMode.PopulateLocalized<LogsMode>(value => value == this.Connection.Events.OpenLogsMode, null, inheritLocalization);

            // The close-event widgets are filled from the close flags and CloseLogsMode in the
            // same way as the open group.
            this.chkCloseCommentPrompt.Active = this.Connection.Events.CloseCommentPrompt;
            this.chkCloseCommentIsRequired.Active = this.Connection.Events.CloseCommentIsRequired;
            this.chkCloseTicketNumberIsRequired.Active = this.Connection.Events.TicketNumberIsRequiredOnClose;
            // Same selection rule as the open combo, for CloseLogsMode.
            this.cbCloseLogsMode.PopulateLocalized<LogsMode>(value => value == this.Connection.Events.CloseLogsMode, null, inheritLocalization);

            // The prompt flag is set before the two flags that SaveInConnection makes depend on
            // it.
            this.chkPromptForCommentOnCredentialsViewed.Active = this.Connection.Events.CredentialViewedPrompt;
            this.chkCredentialsViewedCommentIsRequired.Active = this.Connection.Events.CredentialViewedCommentIsRequired;
            this.chkCredentialsViewedTicketNumberIsRequired.Active = this.Connection.Events.TicketNumberIsRequiredOnCredentialViewed;
            // Same selection rule, for ViewLogsMode.
            this.cbViewLogsMode.PopulateLocalized<LogsMode>(value => value == this.Connection.Events.ViewLogsMode, null, inheritLocalization);

            // This runs only after every widget holds its loaded value, so the control states
            // match the connection as loaded.
            SetControlStates();
        }
        
        
        /// <summary>
        /// The open, close and credential-view prompt toggles each re-run SetControlStates, so the
        /// dependent controls follow the latest check state.
        /// </summary>
        private void OnPromptOpenToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnPromptCloseToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnPromptCredentialsViewedToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// A change in any of the three logs-mode combos re-runs SetControlStates, so the controls
        /// follow the newly selected LogsMode.
        /// </summary>
        private void OnLogsModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}

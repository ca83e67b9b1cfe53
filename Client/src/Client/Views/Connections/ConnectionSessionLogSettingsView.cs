/*
 * Edits a connection's session-log event settings for three events: session open, session close
 * and credentials viewed. Each event has a mode combo box and three check buttons: a comment
 * prompt, a required comment and a required ticket number. The constructor copies the connection's
 * Events into the widgets through LoadSettings, which ends by computing widget sensitivity. Every
 * toggle and mode-change handler recomputes that sensitivity through SetControlStates.
 * SaveInConnection writes the widgets back into a given connection and depends on that sensitivity
 * being current.
 */
using Client.Utils;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections
{
    public partial class ConnectionSessionLogSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column of the combo box model that holds the LogsMode value; the three current-mode
        /// properties read the selected row at this column and cast it to LogsMode.
        /// </summary>
        private const int COMBO_BOX_VALUE = 1;

#pragma warning disable CS0649
        /// <summary>
        /// The builder assigns these widgets by reflection, so the compiler sees them as never
        /// assigned and CS0649 is silenced around them.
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

        /// <summary>
        /// One mode selector per event; choosing Inherited greys out that event's prompt check
        /// buttons and makes saving clear its prompt flags.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbOpenLogsMode;
        [Builder.Object] private readonly ComboBox cbCloseLogsMode;
        [Builder.Object] private readonly ComboBox cbViewLogsMode;

        [Builder.Object] private readonly SizeGroup sgOpenLogs;
        [Builder.Object] private readonly SizeGroup sgCloseLogs;
        [Builder.Object] private readonly SizeGroup sgViewLogs;
#pragma warning restore CS0649
        /// <summary>
        /// The base always receives ConnectionEditMode.New here; LoadSettings then reads the widget
        /// fields as soon as the constructor body runs.
        /// </summary>
        public ConnectionSessionLogSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection, ConnectionEditMode.New)
        {
            LoadSettings();
        }

        #region Properties

        /// <summary>
        /// When GetActiveIter finds no active row, the property reports Inherited, so an empty
        /// selection counts as inherited for both sensitivity and saving.
        /// </summary>
        private LogsMode CurrentOpenLogsMode
        {
            get
            {
                if (!cbOpenLogsMode.GetActiveIter(out Gtk.TreeIter iter))
                    return LogsMode.Inherited;
                else
                    return (LogsMode)cbOpenLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE);
            }
        }

        /// <summary>
        /// Same lookup as CurrentOpenLogsMode, applied to the close-event combo box.
        /// </summary>
        private LogsMode CurrentCloseLogsMode
        {
            get
            {
                if (!cbCloseLogsMode.GetActiveIter(out Gtk.TreeIter iter))
                    return LogsMode.Inherited;
                else
                    return (LogsMode)cbCloseLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE);
            }
        }

        /// <summary>
        /// Same lookup as CurrentOpenLogsMode, applied to the credentials-viewed combo box.
        /// </summary>
        private LogsMode CurrentViewLogsMode
        {
            get
            {
                if (!cbViewLogsMode.GetActiveIter(out Gtk.TreeIter iter))
                    return LogsMode.Inherited;
                else
                    return (LogsMode)cbViewLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes into connectionToSave, not into the view's own Connection, and returns true on
        /// every path.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Events.WarnIfAlreadyOpened = chkWarnIfAlreadyOpened.Active;

            connectionToSave.Events.OpenLogsMode = CurrentOpenLogsMode;

            // Inherited clears all three prompt flags so no local requirement lingers under an
            // inherited mode.
            if (connectionToSave.Events.OpenLogsMode == LogsMode.Inherited)
            {
                connectionToSave.Events.OpenCommentPrompt = false;
                connectionToSave.Events.OpenCommentIsRequired = false;
                connectionToSave.Events.TicketNumberIsRequiredOnOpen = false;
            }
            else
            {
                connectionToSave.Events.OpenCommentPrompt = chkOpenCommentPrompt.Active;
                // A required flag is saved only if its box is both checked and sensitive. For
                // example, with the prompt unchecked and "comment is required" checked,
                // SetPromptStates has made the box insensitive, so false is stored.
                connectionToSave.Events.OpenCommentIsRequired = (chkOpenCommentIsRequired.Active) && chkOpenCommentIsRequired.Sensitive;
                connectionToSave.Events.TicketNumberIsRequiredOnOpen = (chkOpenTicketNumberIsRequired.Active) && chkOpenTicketNumberIsRequired.Sensitive;
            }

            connectionToSave.Events.CloseLogsMode = CurrentCloseLogsMode;

            // Same handling as the open section: Inherited clears the close prompt flags, and
            // otherwise they are read from the check buttons.
            if (connectionToSave.Events.CloseLogsMode == LogsMode.Inherited)
            {
                connectionToSave.Events.CloseCommentPrompt = false;
                connectionToSave.Events.CloseCommentIsRequired = false;
                connectionToSave.Events.TicketNumberIsRequiredOnClose = false;
            }
            else
            {
                connectionToSave.Events.CloseCommentPrompt = chkCloseCommentPrompt.Active;
                connectionToSave.Events.CloseCommentIsRequired = (chkCloseCommentIsRequired.Active) && chkCloseCommentIsRequired.Sensitive;
                connectionToSave.Events.TicketNumberIsRequiredOnClose = (chkCloseTicketNumberIsRequired.Active) && chkCloseTicketNumberIsRequired.Sensitive;
            }

            connectionToSave.Events.ViewLogsMode = CurrentViewLogsMode;

            if (connectionToSave.Events.ViewLogsMode == LogsMode.Inherited)
            {
                connectionToSave.Events.CredentialViewedPrompt = false;
                connectionToSave.Events.CredentialViewedCommentIsRequired = false;
                connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = false;
            }
            else
            {
                connectionToSave.Events.CredentialViewedPrompt = chkPromptForCommentOnCredentialsViewed.Active;
                // This section tests the prompt's Active state instead of Sensitive. Because this
                // branch runs only when the mode is not Inherited, that gives the same result as
                // the Sensitive test above once SetControlStates has run.
                connectionToSave.Events.CredentialViewedCommentIsRequired = chkCredentialsViewedCommentIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
                connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = chkCredentialsViewedTicketNumberIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
            }

            return true;
        }

        /// <summary>
        /// Copies each section's three flags and stored mode into the widgets, then derives
        /// sensitivity from what was loaded.
        /// </summary>
        private void LoadSettings()
        {
            // The dictionary has an entry only for Inherited, whose label comes from the UI
            // resources.
            var localization = new Dictionary<LogsMode, string>()
            {
                { LogsMode.Inherited, Daldevel.RemoteDesktopManager.Properties.UIResources.lblInherited },
            };

            chkWarnIfAlreadyOpened.Active = Connection.Events.WarnIfAlreadyOpened;

            chkOpenCommentPrompt.Active = Connection.Events.OpenCommentPrompt;
            chkOpenCommentIsRequired.Active = Connection.Events.OpenCommentIsRequired;
            chkOpenTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnOpen;

            // The stored mode is selected.
            cbOpenLogsMode.PopulateLocalized<LogsMode>(openLogsMode => openLogsMode == Connection.Events.OpenLogsMode, null, localization);

            // Close section, loaded in the same order as the open section.
            chkCloseCommentPrompt.Active = Connection.Events.CloseCommentPrompt;
            chkCloseCommentIsRequired.Active = Connection.Events.CloseCommentIsRequired;
            chkCloseTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnClose;
            cbCloseLogsMode.PopulateLocalized<LogsMode>(closeLogsMode => closeLogsMode == Connection.Events.CloseLogsMode, null, localization);


            // Credentials-viewed section, loaded in the same order as the other two.
            chkPromptForCommentOnCredentialsViewed.Active = Connection.Events.CredentialViewedPrompt;
            chkCredentialsViewedCommentIsRequired.Active = Connection.Events.CredentialViewedCommentIsRequired;
            chkCredentialsViewedTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnCredentialViewed;
            cbViewLogsMode.PopulateLocalized<LogsMode>(viewLogsMode => viewLogsMode == Connection.Events.ViewLogsMode, null, localization);

            // Runs last because it reads both the restored check states and the selected modes.
            SetControlStates();
        }

        #endregion

        /// <summary>
        /// Outside the inherited mode a section's prompt can be set; its comment and ticket number
        /// can be required only while that prompt is checked.
        /// </summary>
        private void SetControlStates()
        {
            SetPromptStates(CurrentOpenLogsMode != LogsMode.Inherited, chkOpenCommentPrompt, chkOpenCommentIsRequired, chkOpenTicketNumberIsRequired);
            SetPromptStates(CurrentCloseLogsMode != LogsMode.Inherited, chkCloseCommentPrompt, chkCloseCommentIsRequired, chkCloseTicketNumberIsRequired);
            SetPromptStates(CurrentViewLogsMode != LogsMode.Inherited, chkPromptForCommentOnCredentialsViewed, chkCredentialsViewedCommentIsRequired, chkCredentialsViewedTicketNumberIsRequired);
        }

        /// <summary>
        /// Changes only Sensitive, never Active, so a greyed-out box keeps its check mark and
        /// SaveInConnection must filter it. For example, enabled true with the prompt unchecked
        /// leaves the prompt sensitive and greys both required boxes; enabled false greys all three
        /// regardless of the prompt.
        /// </summary>
        private static void SetPromptStates(bool enabled, CheckButton prompt, CheckButton commentIsRequired, CheckButton ticketNumberIsRequired)
        {
            prompt.Sensitive = enabled;
            commentIsRequired.Sensitive = enabled && prompt.Active;
            ticketNumberIsRequired.Sensitive = enabled && prompt.Active;
        }

        #region Events
        /// <summary>
        /// Each of the four handlers recomputes all three sections, not only the section whose
        /// widget changed.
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
        /// A mode change can switch a section between inherited and local, which changes whether
        /// its prompt can be set at all.
        /// </summary>
        private void OnLogsModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
        #endregion
    }
}

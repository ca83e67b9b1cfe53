/*
 * Edits a connection's comment-prompt and logging options for two events: opening the connection
 * and viewing its credentials. Each event has a logs-mode combo and three checkboxes. The
 * constructor loads stored values into the widgets, and SetControlStates then enables each
 * section's checkboxes from its combo and prompt; the toggle and combo-change handlers rerun it.
 * SaveInConnection reads the combos through the Current*LogsMode properties and clears a section's
 * prompt flags when its mode is Inherit.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Collections.Generic;
using Client.Utils;

namespace Client.Views.Connections
{
    public partial class ConnectionDataEntryLogSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// The column of the combo model that holds the LogsMode value.
        /// </summary>
        private const int COMBO_BOX_VALUE = 1;

        #region Builder Widgets

        [Builder.Object] private readonly CheckButton chkOpenCommentPromptOnBrowserExtensionLink;

        [Builder.Object] private readonly CheckButton chkOpenCommentPrompt;

        [Builder.Object] private readonly CheckButton chkOpenCommentIsRequired;

        [Builder.Object] private readonly CheckButton chkOpenTicketNumberIsRequired;

        [Builder.Object] private readonly CheckButton chkPromptForCommentOnCredentialsViewed;

        [Builder.Object] private readonly CheckButton chkCredentialsViewedCommentIsRequired;

        [Builder.Object] private readonly CheckButton chkCredentialsViewedTicketNumberIsRequired;

        [Builder.Object] private readonly ComboBox cbOpenLogsMode;
        [Builder.Object] private readonly ComboBox cbViewLogsMode;

        [Builder.Object] private readonly SizeGroup sgOpenLogs;
        [Builder.Object] private readonly SizeGroup sgViewLogs;

        #endregion

        /// <summary>
        /// LoadSettings must run first because SetControlStates reads the combos and prompt
        /// checkboxes that it fills.
        /// </summary>
        public ConnectionDataEntryLogSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            LoadSettings();
            SetControlStates();
        }

        private LogsMode CurrentOpenLogsMode
        {
            get
            {
                // With no active item the mode reads as Inherit, which disables that section's
                // checkboxes and clears its flags on save.
                if (!cbOpenLogsMode.GetActiveIter(out var iter))
                    return LogsMode.Inherit;

                return (LogsMode)cbOpenLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE);
            }
        }
        
        private LogsMode CurrentViewLogsMode
        {
            get
            {
                if (!cbViewLogsMode.GetActiveIter(out var iter))
                    return LogsMode.Inherit;

                return (LogsMode)cbViewLogsMode.Model.GetValue(iter, COMBO_BOX_VALUE);
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The browser-extension prompt flag is saved whatever the open logs mode is.
            connectionToSave.Events.OpenCommentPromptOnBrowserExtensionLink = chkOpenCommentPromptOnBrowserExtensionLink.Active;
            
            connectionToSave.Events.OpenLogsMode = CurrentOpenLogsMode;
            // Under Inherit the three open flags are stored as false, even if their checkboxes
            // were loaded checked.
            if (connectionToSave.Events.OpenLogsMode == LogsMode.Inherit)
            {
                connectionToSave.Events.OpenCommentPrompt = false;
                connectionToSave.Events.OpenCommentIsRequired = false;
                connectionToSave.Events.TicketNumberIsRequiredOnOpen = false;
            }
            else
            {
                connectionToSave.Events.OpenCommentPrompt = chkOpenCommentPrompt.Active;
                // A required flag is kept only while its checkbox is sensitive, which
                // SetPromptStates allows only when the prompt is checked.
                connectionToSave.Events.OpenCommentIsRequired = chkOpenCommentIsRequired.Active && chkOpenCommentIsRequired.Sensitive;
                connectionToSave.Events.TicketNumberIsRequiredOnOpen = chkOpenTicketNumberIsRequired.Active && chkOpenTicketNumberIsRequired.Sensitive;
            }

            connectionToSave.Events.ViewLogsMode = CurrentViewLogsMode;
            if (connectionToSave.Events.ViewLogsMode == LogsMode.Inherit)
            {
                connectionToSave.Events.CredentialViewedPrompt = false;
                connectionToSave.Events.CredentialViewedCommentIsRequired = false;
                connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = false;
            }
            else
            {
                connectionToSave.Events.CredentialViewedPrompt = chkPromptForCommentOnCredentialsViewed.Active;
                // Here the prompt's Active state is tested directly. With the mode not Inherit,
                // this gives the same result as the sensitivity test used for the open section.
                connectionToSave.Events.CredentialViewedCommentIsRequired = chkCredentialsViewedCommentIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
                connectionToSave.Events.TicketNumberIsRequiredOnCredentialViewed = chkCredentialsViewedTicketNumberIsRequired.Active && chkPromptForCommentOnCredentialsViewed.Active;
            }

            return true;
        }

        private void LoadSettings()
        {
            // One lookup, passed to both combos as overridenStrings, gives the Inherit value the
            // lblInherited text.
            var inheritedTranslationLookup = new Dictionary<LogsMode, string>
            {
                { LogsMode.Inherit, UIResources.lblInherited }
            };

            chkOpenCommentPromptOnBrowserExtensionLink.Active = Connection.Events.OpenCommentPromptOnBrowserExtensionLink;
            chkOpenCommentPrompt.Active = Connection.Events.OpenCommentPrompt;
            chkOpenCommentIsRequired.Active = Connection.Events.OpenCommentIsRequired;
            chkOpenTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnOpen;
            // The stored OpenLogsMode is selected.
            cbOpenLogsMode.PopulateLocalized<LogsMode>(
                value => value == Connection.Events.OpenLogsMode,
                overridenStrings: inheritedTranslationLookup
            );

            chkPromptForCommentOnCredentialsViewed.Active = Connection.Events.CredentialViewedPrompt;
            chkCredentialsViewedCommentIsRequired.Active = Connection.Events.CredentialViewedCommentIsRequired;
            chkCredentialsViewedTicketNumberIsRequired.Active = Connection.Events.TicketNumberIsRequiredOnCredentialViewed;
            // The view combo is filled the same way and selects the stored ViewLogsMode.
            cbViewLogsMode.PopulateLocalized<LogsMode>(
                value => value == Connection.Events.ViewLogsMode,
                overridenStrings: inheritedTranslationLookup
            );
        }

        /// <summary>
        /// Outside the inherit mode a section's prompt can be set; its comment and ticket number
        /// can be required only while that prompt is checked.
        /// </summary>
        private void SetControlStates()
        {
            SetPromptStates(CurrentOpenLogsMode != LogsMode.Inherit, chkOpenCommentPrompt, chkOpenCommentIsRequired, chkOpenTicketNumberIsRequired);
            SetPromptStates(CurrentViewLogsMode != LogsMode.Inherit, chkPromptForCommentOnCredentialsViewed, chkCredentialsViewedCommentIsRequired, chkCredentialsViewedTicketNumberIsRequired);
        }

        /// <summary>
        /// Example: with the mode not Inherit and the prompt unchecked, the prompt is enabled and
        /// both required boxes are disabled. Under Inherit all three are disabled, whatever is
        /// checked.
        /// </summary>
        private static void SetPromptStates(bool enabled, CheckButton prompt, CheckButton commentIsRequired, CheckButton ticketNumberIsRequired)
        {
            prompt.Sensitive = enabled;
            commentIsRequired.Sensitive = enabled && prompt.Active;
            ticketNumberIsRequired.Sensitive = enabled && prompt.Active;
        }

        #region Events

        /// <summary>
        /// Each handler recomputes both sections, since SetControlStates has no per-section form.
        /// </summary>
        private void OnPromptOpenToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnPromptCredentialsViewedToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnLogsModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
        
        #endregion
    }
}

/*
 * Shows a data source's connection-log settings in a GTK page and writes them back. The
 * constructor reads `GetEditDataSourceSettings()` once and copies each value into a widget.
 * `SetControlStates` then shows or hides the auto-close box and enables each prompt's "required"
 * check boxes only while that prompt is on; `OnChecked` re-runs it after a toggle. `Save` copies
 * the widgets back and forces every "required" flag to false when its prompt is off, so a disabled
 * option can never be stored as true.
 */
using System;
using Client.Helpers;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Utils;
using Builder = Gtk.Builder;

namespace Client.Views.DataSourceSettings.CommonDataSourceSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
    /// <summary>
    /// Settings page for the log options, built on `BgalvoTecSourceSettingsView` and placed in its
    /// `MainWidget` root.
    /// </summary>
    public class LogsDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Model column of `storeConnectionLogUserType` from which `CurrentConnectionLogUserType`
        /// reads the enum value of the active row.
        /// </summary>
        private const int COMBO_BOX_VALUE = 1;

        /// <summary>
        /// Widgets injected by `builder.Autoconnect`, matched to the builder objects by field name;
        /// they stay null until that call has run.
        /// </summary>
        [Builder.Object] private readonly Box boxFlagAsClosed;
        [Builder.Object] private readonly Box boxFlagAsClosedDays;
        [Builder.Object] private readonly ComboBox cbConnectionLogUserType;
        [Builder.Object] private readonly ListStore storeConnectionLogUserType;
        [Builder.Object] private readonly SpinButton sbFlagAsClosedDays;
        [Builder.Object] private readonly CheckButton chkAutomaticFlagAsClosedAfter;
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
        /// Taken from the data source's log once, in the constructor; only `SetControlStates` reads
        /// it, to show or hide the auto-close section.
        /// </summary>
        private bool isFlagAsClosedAutomaticallySupported;
        
        /////////////////////////////////////////////////////////////////////////////////////

        public LogsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The public constructor supplies a fresh builder, and its `MainWidget` object becomes the
        /// root widget passed to the base class.
        /// </summary>
        private LogsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Must run before any widget field is touched, because it is what fills the
            // `[Builder.Object]` fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Every widget below starts from this one settings object, so all values come from the
            // same snapshot.
            var settings = dataSource.GetEditDataSourceSettings();
            
            this.isFlagAsClosedAutomaticallySupported = dataSource.Log.IsFlagAsClosedAutomaticallySupported;
            this.chkAutomaticFlagAsClosedAfter.Active = settings.FlagAsClosedAutomatically;
            // The day count is loaded even when auto-close is off, so the spin button still shows
            // the stored number.
            this.sbFlagAsClosedDays.Value = settings.FlagAsClosedAutomaticallyDays;
            
            // The predicate passed to the combo matches the stored `ConnectionLogUserType`, so
            // that entry can become the active row.
            this.cbConnectionLogUserType.PopulateLocalized<ConnectionLogUserType>(value => value == settings.ConnectionLogUserType);

            this.chkOpenCommentPrompt.Active = settings.OpenCommentPrompt;
            this.chkOpenCommentIsRequired.Active = settings.OpenCommentIsRequired;
            this.chkOpenTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnOpen;

            this.chkCloseCommentPrompt.Active = settings.CloseCommentPrompt;
            this.chkCloseCommentIsRequired.Active = settings.CloseCommentIsRequired;
            this.chkCloseTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnClose;
            
            this.chkPromptForCommentOnCredentialsViewed.Active = settings.CredentialViewedPrompt;
            this.chkCredentialsViewedCommentIsRequired.Active = settings.CredentialViewedCommentIsRequired;
            this.chkCredentialsViewedTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnCredentialViewed;

            // Runs after all check boxes are loaded, so the enabled state of each dependent
            // control matches the loaded values.
            this.SetControlStates();
        }

        /// <summary>
        /// Reads the enum from the active combo row. If no row is active, it falls back to
        /// `CurrentDataSourceUser`.
        /// </summary>
        private ConnectionLogUserType CurrentConnectionLogUserType
        {
            get
            {
                if (!this.cbConnectionLogUserType.GetActiveIter(out var iter))
                    return ConnectionLogUserType.CurrentDataSourceUser;

                return (ConnectionLogUserType)this.storeConnectionLogUserType.GetValue(iter, COMBO_BOX_VALUE);
            }
        }
        /// <summary>
        /// Writes every widget value into `settings` and always returns true; nothing here rejects
        /// input.
        /// </summary>
        public override bool Save(DataSourceSettings settings)
        {
            settings.FlagAsClosedAutomatically = this.chkAutomaticFlagAsClosedAfter.Active;
            // Example: with the box checked and the spin button at 7, 7 is stored; with it
            // unchecked, 2 is stored whatever the spin button shows.
            settings.FlagAsClosedAutomaticallyDays = this.chkAutomaticFlagAsClosedAfter.Active ? this.sbFlagAsClosedDays.ValueAsInt : 2;
            
            settings.ConnectionLogUserType = this.CurrentConnectionLogUserType;
            
            settings.OpenCommentPrompt = this.chkOpenCommentPrompt.Active;
            // Each prompt below follows the same rule: the comment and ticket-number "required"
            // flags keep the user's choice only while the prompt is on, and are otherwise saved as
            // false, even if their check boxes are still ticked.
            if (this.chkOpenCommentPrompt.Active)
            {
                settings.OpenCommentIsRequired = this.chkOpenCommentIsRequired.Active;
                settings.TicketNumberIsRequiredOnOpen = this.chkOpenTicketNumberIsRequired.Active;
            }
            else
            {
                settings.OpenCommentIsRequired = false;
                settings.TicketNumberIsRequiredOnOpen = false;
            }

            settings.CloseCommentPrompt = this.chkCloseCommentPrompt.Active;
            if (this.chkCloseCommentPrompt.Active)
            {
                settings.CloseCommentIsRequired = this.chkCloseCommentIsRequired.Active;
                settings.TicketNumberIsRequiredOnClose = this.chkCloseTicketNumberIsRequired.Active;
            }
            else
            {
                settings.CloseCommentIsRequired = false;
                settings.TicketNumberIsRequiredOnClose = false;
            }
            
            settings.CredentialViewedPrompt = this.chkPromptForCommentOnCredentialsViewed.Active;
            if (this.chkPromptForCommentOnCredentialsViewed.Active)
            {
                settings.CredentialViewedCommentIsRequired = this.chkCredentialsViewedCommentIsRequired.Active;
                settings.TicketNumberIsRequiredOnCredentialViewed = this.chkCredentialsViewedTicketNumberIsRequired.Active;
            }
            else
            {
                settings.CredentialViewedCommentIsRequired = false;
                settings.TicketNumberIsRequiredOnCredentialViewed = false;
            }
            
            return true;
        }

        /// <summary>
        /// Recomputes visibility and enabled state from the current widget values. It is safe to
        /// call again at any time because it only reads the check boxes.
        /// </summary>
        private void SetControlStates()
        {
            this.boxFlagAsClosed.Visible = this.isFlagAsClosedAutomaticallySupported;
            // The day count can be edited only while auto-close is checked, which matches `Save`
            // ignoring the spin button when it is off.
            this.boxFlagAsClosedDays.Sensitive = this.chkAutomaticFlagAsClosedAfter.Active;
            
            this.chkOpenCommentIsRequired.Sensitive = this.chkOpenCommentPrompt.Active;
            this.chkOpenTicketNumberIsRequired.Sensitive = this.chkOpenCommentPrompt.Active;
            this.chkCloseCommentIsRequired.Sensitive = this.chkCloseCommentPrompt.Active;
            this.chkCloseTicketNumberIsRequired.Sensitive = this.chkCloseCommentPrompt.Active;
            this.chkCredentialsViewedCommentIsRequired.Sensitive = this.chkPromptForCommentOnCredentialsViewed.Active;
            this.chkCredentialsViewedTicketNumberIsRequired.Sensitive = this.chkPromptForCommentOnCredentialsViewed.Active;
        }

        /// <summary>
        /// Toggle handler; it re-derives all dependent states so they follow the check box that
        /// changed.
        /// </summary>
        private void OnChecked(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}

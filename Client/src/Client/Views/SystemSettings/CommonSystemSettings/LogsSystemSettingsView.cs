/*
 * Presents the connection-log options of a data source's settings as check boxes, a day counter
 * and a user-type combo box, and writes them back. The constructor fills every control from the
 * editable settings copy, then SetControlStates shows, hides, enables or disables the dependent
 * controls. OnChecked reruns that step after a toggle. Save reads the controls into the settings
 * object it is given and clears each "required" pair whenever its prompt box is off.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;

namespace Client.Views.SystemSettings.CommonSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class LogsSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Index of the store column that holds the enum value behind each combo entry;
        /// CurrentConnectionLogUserType reads this column.
        /// </summary>
        private const int COMBO_BOX_VALUE = 1;

        [Builder.ObjectAttribute]
        readonly Box boxFlagAsClosed;
        [Builder.ObjectAttribute]
        readonly Box boxFlagAsClosedDays;
        [Builder.ObjectAttribute]
        readonly ComboBox cbConnectionLogUserType;
        [Builder.ObjectAttribute]
        readonly ListStore storeConnectionLogUserType;
        [Builder.ObjectAttribute]
        readonly SpinButton sbFlagAsClosedDays;
        [Builder.ObjectAttribute]
        readonly CheckButton chkAutomaticFlagAsClosedAfter;
        [Builder.ObjectAttribute]
        readonly CheckButton chkOpenCommentPrompt;
        [Builder.ObjectAttribute]
        readonly CheckButton chkOpenCommentIsRequired;
        [Builder.ObjectAttribute]
        readonly CheckButton chkOpenTicketNumberIsRequired;
        [Builder.ObjectAttribute]
        readonly CheckButton chkCloseCommentPrompt;
        [Builder.ObjectAttribute]
        readonly CheckButton chkCloseCommentIsRequired;
        [Builder.ObjectAttribute]
        readonly CheckButton chkCloseTicketNumberIsRequired;
        [Builder.ObjectAttribute]
        readonly CheckButton chkPromptForCommentOnCredentialsViewed;
        [Builder.ObjectAttribute]
        readonly CheckButton chkCredentialsViewedCommentIsRequired;
        [Builder.ObjectAttribute]
        readonly CheckButton chkCredentialsViewedTicketNumberIsRequired;
        /// <summary>
        /// Read once in the constructor from the data source's log support; SetControlStates uses
        /// it to show or hide the whole flag-as-closed block.
        /// </summary>
        bool isFlagAsClosedAutomaticallySupported;
        
        public LogsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }
        
        LogsSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("LogsSystemSettingsView"))
        {
            // Autoconnect has to run first so the Builder.Object fields are filled before any
            // control below is read or set.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            var settings = this.Engine.DataSource.GetEditDataSourceSettings();

            isFlagAsClosedAutomaticallySupported = this.Engine.DataSource.Log.IsFlagAsClosedAutomaticallySupported;
            
            chkAutomaticFlagAsClosedAfter.Active = settings.FlagAsClosedAutomatically;
            sbFlagAsClosedDays.Value = settings.FlagAsClosedAutomaticallyDays;
            // The predicate marks the enum value equal to the stored user type, so the saved
            // choice is the one preselected.
            cbConnectionLogUserType.PopulateLocalized<ConnectionLogUserType>(value => value == settings.ConnectionLogUserType);

            chkOpenCommentPrompt.Active = settings.OpenCommentPrompt;
            chkOpenCommentIsRequired.Active = settings.OpenCommentIsRequired;
            chkOpenTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnOpen;
            
            chkCloseCommentPrompt.Active = settings.CloseCommentPrompt;
            chkCloseCommentIsRequired.Active = settings.CloseCommentIsRequired;
            chkCloseTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnClose;
            
            chkPromptForCommentOnCredentialsViewed.Active = settings.CredentialViewedPrompt;
            chkCredentialsViewedCommentIsRequired.Active = settings.CredentialViewedCommentIsRequired;
            chkCredentialsViewedTicketNumberIsRequired.Active = settings.TicketNumberIsRequiredOnCredentialViewed;
            
            // Runs after every value is loaded, so enabled states reflect the loaded check boxes
            // rather than the builder defaults.
            SetControlStates();
        }
        
        ConnectionLogUserType CurrentConnectionLogUserType
        {
            get
            {
                // With no active entry the getter falls back to RDM instead of reading an iterator
                // that is not valid.
                if (cbConnectionLogUserType.GetActiveIter(out TreeIter treeIter))
                {
                    return (ConnectionLogUserType)storeConnectionLogUserType.GetValue(treeIter, COMBO_BOX_VALUE);
                }
            
                return ConnectionLogUserType.RDM;
            }
        }

        public override bool Save(DataSourceSettings settings)
        {
            settings.FlagAsClosedAutomatically = chkAutomaticFlagAsClosedAfter.Active;

            // When automatic flagging is off, the spin value is ignored and the fixed 2 is stored
            // instead, so a disabled counter never keeps its last value.
            settings.FlagAsClosedAutomaticallyDays = chkAutomaticFlagAsClosedAfter.Active
                ? sbFlagAsClosedDays.ValueAsInt
                : 2;
            
            settings.ConnectionLogUserType = CurrentConnectionLogUserType;

            settings.OpenCommentPrompt = chkOpenCommentPrompt.Active;
            // Both required flags are kept only while the prompt is on; otherwise they are forced
            // false, so the settings never require a comment or ticket number that is never asked
            // for. The close and credential-viewed groups below follow the same rule.
            if (chkOpenCommentPrompt.Active)
            {
                settings.OpenCommentIsRequired = chkOpenCommentIsRequired.Active;
                settings.TicketNumberIsRequiredOnOpen = chkOpenTicketNumberIsRequired.Active;
            }
            else
            {
                settings.OpenCommentIsRequired = false;
                settings.TicketNumberIsRequiredOnOpen = false;
            }
            
            settings.CloseCommentPrompt = chkCloseCommentPrompt.Active;
            if (chkCloseCommentPrompt.Active)
            {
                settings.CloseCommentIsRequired = chkCloseCommentIsRequired.Active;
                settings.TicketNumberIsRequiredOnClose = chkCloseTicketNumberIsRequired.Active;
            }
            else
            {
                settings.CloseCommentIsRequired = false;
                settings.TicketNumberIsRequiredOnClose = false;
            }

            settings.CredentialViewedPrompt = chkPromptForCommentOnCredentialsViewed.Active;
            if (chkPromptForCommentOnCredentialsViewed.Active)
            {
                settings.CredentialViewedCommentIsRequired = chkCredentialsViewedCommentIsRequired.Active;
                settings.TicketNumberIsRequiredOnCredentialViewed = chkCredentialsViewedTicketNumberIsRequired.Active;
            }
            else
            {
                settings.CredentialViewedCommentIsRequired = false;
                settings.TicketNumberIsRequiredOnCredentialViewed = false;
            }
            
            // Always returns true, because nothing in this view can reject a save.
            return true;
        }

        void SetControlStates()
        {
            // Visibility depends only on the data source's support. Save still writes the check
            // box value while the block is hidden.
            boxFlagAsClosed.Visible = isFlagAsClosedAutomaticallySupported;
            boxFlagAsClosedDays.Sensitive = chkAutomaticFlagAsClosedAfter.Active;
            
            // Each pair of "required" boxes is disabled while its prompt box is off, which matches
            // how Save clears them.
            chkOpenCommentIsRequired.Sensitive = chkOpenCommentPrompt.Active;
            chkOpenTicketNumberIsRequired.Sensitive = chkOpenCommentPrompt.Active;

            chkCloseCommentIsRequired.Sensitive = chkCloseCommentPrompt.Active;
            chkCloseTicketNumberIsRequired.Sensitive = chkCloseCommentPrompt.Active;

            chkCredentialsViewedCommentIsRequired.Sensitive = chkPromptForCommentOnCredentialsViewed.Active;
            chkCredentialsViewedTicketNumberIsRequired.Sensitive = chkPromptForCommentOnCredentialsViewed.Active;
        }
        
        /// <summary>
        /// One handler serves every toggle: it recomputes all dependent states no matter which box
        /// changed.
        /// </summary>
        void OnChecked(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}

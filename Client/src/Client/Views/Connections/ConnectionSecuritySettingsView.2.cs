/*
 * Loads a connection's security settings (checkout, offline sync, temporary access, approval
 * confirmation, time-based usage, password variable and seal state) into Gtk widgets and writes
 * the user's choices back onto a connection. The constructor stores the document data mode and
 * resolves the data source, then calls LoadSettings and finally SetControlStates, and
 * OptionChanged reruns SetControlStates whenever the document data mode changes. SaveInConnection
 * reads each combo's active row from column 1 of its store, rebuilds day flags and time strings,
 * and returns false to cancel the save when sealing is refused. The authorizer list store is the
 * shared state: LoadSettings fills it from stored IDs, OnButAdd and OnButRemove edit it, and
 * CurrentAuthorizers reads it back for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections
{
    public partial class ConnectionSecuritySettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        #region Private variable

        /// <summary>
        /// Column of each combo's ListStore that holds the enum value. SaveInConnection,
        /// OnDaysChange and OnTimeChange read this column and cast it to the enum, so the stores
        /// must keep the value at index 1.
        /// </summary>
        private const int COMBOBOX_STORE_OBJECT = 1;
        /// <summary>
        /// Column of storeCurrentAuthorizers that holds the Authorizer object. AddAuthorizer
        /// appends name, authorizer and type label in that order, which puts the object at index 1.
        /// </summary>
        private const int TREEVIEW_STORE_OBJECT = 1;

        /// <summary>
        /// Set in the constructor before LoadSettings runs, because LoadSettings looks up roles and
        /// users through its Context. It is also used for the offline check, the password role
        /// check and the add-authorizer dialog.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;

        /// <summary>
        /// Starts as the document's own mode and is replaced only through OptionChanged.
        /// </summary>
        private DocumentDataMode currentDocumentDataMode;

        #endregion

        #region Instance variable

        //General
        [Builder.Object] private readonly Frame frameGeneral;

        // Checkout
        [Builder.Object] private readonly Label lblCheckoutMode;
        /// <summary>
        /// Each ComboBox is paired with a ListStore. SaveInConnection takes the active iter from
        /// the combo and reads the value from the paired store.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbCheckoutMode;
        [Builder.Object] private readonly ListStore storeCheckoutMode;

        [Builder.Object] private readonly Label lblCheckoutPrompt;
        [Builder.Object] private readonly ComboBox cbCheckoutPrompt;
        [Builder.Object] private readonly ListStore storeCheckoutPrompt;

        // Offline
        [Builder.Object] private readonly Frame frameOffline;

        [Builder.Object] private readonly Label lblAllowOffline;
        [Builder.Object] private readonly ComboBox cbAllowOffline;
        [Builder.Object] private readonly ListStore storeAllowOffline;

        [Builder.Object] private readonly Label lblSynchronizeDocumentToOffline;
        [Builder.Object] private readonly ComboBox cbSynchronizeDocumentToOffline;
        [Builder.Object] private readonly ListStore storeSynchronizeDocumentToOffline;

        [Builder.Object] private readonly Label lblSynchronizeDocumentationToOffline;
        [Builder.Object] private readonly ComboBox cbSynchronizeDocumentationToOffline;
        [Builder.Object] private readonly ListStore storeSynchronizeDocumentationToOffline;

        // TemporaryAccess
        [Builder.Object] private readonly ComboBox cbTemporaryAccessMode;
        /// <summary>
        /// The two temporary access combos have no store field. SaveInConnection casts their Model
        /// to ListStore to read the selected value.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbTemporaryAccessAuthorizers;
        [Builder.Object] private readonly Frame frameTemporaryAccess;
        [Builder.Object] private readonly ListStore storeCurrentAuthorizers;
        [Builder.Object] private readonly SizeGroup sgCurrentAuthorizers;
        /// <summary>
        /// Displays storeCurrentAuthorizers. OnButRemove uses its multi-row selection to decide
        /// which rows to delete.
        /// </summary>
        [Builder.Object] private readonly TreeView tvCurrentAuthorizers;

        // Connection Approval Confirmation
        [Builder.Object] private readonly Frame frameApprovalConfirmation;
        [Builder.Object] private readonly ComboBox cbConnectionApprovalConfirmationType;
        [Builder.Object] private readonly ComboBox cbConnectionApprovalConfirmationMode;
        [Builder.Object] private readonly ListStore storeConnectionApprovalConfirmationType;
        [Builder.Object] private readonly ListStore storeConnectionApprovalConfirmationMode;

        // TimebasedUsage
        [Builder.Object] private readonly Frame frameTimeBasedUsage;

        [Builder.Object] private readonly ComboBox cbDays;
        [Builder.Object] private readonly ListStore storeDays;
        /// <summary>
        /// OnDaysChange shows this grid only while Custom is the selected days value.
        /// </summary>
        [Builder.Object] private readonly Grid gridDays;
        [Builder.Object] private readonly CheckButton chkMonday;
        [Builder.Object] private readonly CheckButton chkTuesday;
        [Builder.Object] private readonly CheckButton chkWednesday;
        [Builder.Object] private readonly CheckButton chkThursday;
        [Builder.Object] private readonly CheckButton chkFriday;
        [Builder.Object] private readonly CheckButton chkSaturday;
        [Builder.Object] private readonly CheckButton chkSunday;

        [Builder.Object] private readonly ComboBox cbTime;
        [Builder.Object] private readonly ListStore storeTime;
        /// <summary>
        /// OnTimeChange shows this grid only while Custom is the selected hours value.
        /// </summary>
        [Builder.Object] private readonly Grid gridTime;
        /// <summary>
        /// StartTime and EndTime combine these spin buttons into TimeSpan strings when the settings
        /// are saved.
        /// </summary>
        [Builder.Object] private readonly SpinButton spinStartHour;
        [Builder.Object] private readonly SpinButton spinStartMinute;
        [Builder.Object] private readonly SpinButton spinEndHour;
        [Builder.Object] private readonly SpinButton spinEndMinute;

        // Password
        [Builder.Object] private readonly Frame framePassword;
        [Builder.Object] private readonly CheckButton chkAllowPasswordInVariable;

        // Seal
        [Builder.Object] private readonly Frame frameSeal;
        [Builder.Object] private readonly ComboBox cbSealedState;
        /// <summary>
        /// The constructor sets its icon and a tooltip explaining what sealing means.
        /// </summary>
        [Builder.Object] private readonly Image imgWarning;

        #endregion

        #region Constructors

        /// <summary>
        /// The order of steps matters. The data mode and the data source must be set before
        /// LoadSettings, which needs dataSource.Context for the authorizer lookup, and
        /// SetControlStates runs only after every widget has been filled.
        /// </summary>
        public ConnectionSecuritySettingsView(Connection connection) : base(connection)
        {
            this.currentDocumentDataMode = this.Connection.Document.DocumentDataMode;

            this.imgWarning.Pixbuf = ImageResources.WarningSmall;
            this.imgWarning.TooltipText = MsgResources.OnceSealedThisEntryWillNeedToBeUnsealedToOpenItWhichSendsANotificationToAdministrators;

            this.dataSource = DataSourceManager.FromConnection(connection);

            LoadSettings();
            SetControlStates();
        }

        #endregion

        public bool IsMyDefaultCredentialsMode { get; set; }

        public bool IsMyDefaultPrivateKeyMode { get; set; }

        public bool IsMyDefaultPrivilegedAccountMode { get; set; }

        #region Private properties

        /// <summary>
        /// True when at least one of the four setting groups applies to this connection.
        /// </summary>
        private bool IsAvailable => this.IsStateSupported || this.IsTimeBasedSupported || this.IsOfflineSupported || this.IsOtherSupported;

        private bool IsOfflineSupported
        {
            get
            {
                // Offline settings require that the data source allows offline use in Password
                // mode and that no private connection context is current.
                return this.dataSource.AllowOffline(this.dataSource.Engine, OfflineMode.Password) && !PrivateConnectionManager.IsCurrent;
            }
        }

        private bool IsOtherSupported
        {
            get
            {
                // Rules out contact, document, data entry and group entries, and in addition any
                // connection whose ConnectionType is Document.
                return !ConnectionDefinitionManager.IsContactType(this.Connection, false)
                       && !ConnectionDefinitionManager.IsDocumentType(this.Connection, false)
                       && !ConnectionDefinitionManager.IsDataEntryType(this.Connection, false)
                       && !ConnectionDefinitionManager.IsGroupType(this.Connection, false)
                       && this.Connection.ConnectionType != ConnectionType.Document;
            }
        }

        /// <summary>
        /// Also false for legacy child entries and when a private connection context is current.
        /// </summary>
        private bool IsStateSupported => ConnectionStateManager.IsSupported(null) && !PrivateConnectionManager.IsCurrent && !this.Connection.IsChildLegacy;

        /// <summary>
        /// The null argument is passed as is. Hub data sources never support temporary access.
        /// </summary>
        private bool IsTemporaryAccessSupported => TemporaryAccessManager.IsSupported(null) && !DataSourceManager.IsHub;

        private bool IsTimeBasedSupported
        {
            get
            {
                // Uses a different set of exclusions from IsOtherSupported: credential entries are
                // excluded here instead of groups, and ConnectionType.Document is not checked.
                return !ConnectionDefinitionManager.IsContactType(this.Connection, false)
                       && !ConnectionDefinitionManager.IsDocumentType(this.Connection, false)
                       && !ConnectionDefinitionManager.IsCredentialType(this.Connection, false)
                       && !ConnectionDefinitionManager.IsDataEntryType(this.Connection, false);
            }
        }

        /// <summary>
        /// Builds a new list on every access by walking the store rows in order. Returning false
        /// from the Foreach callback keeps the iteration going to the last row. This property never
        /// returns null; an empty store gives an empty list.
        /// </summary>
        private IEnumerable<Authorizer> CurrentAuthorizers
        {
            get
            {
                var authorizers = new List<Authorizer>();

                this.storeCurrentAuthorizers.Foreach((model, path, iter) =>
                {
                    authorizers.Add(model.GetValue(iter, TREEVIEW_STORE_OBJECT) as Authorizer);
                    return false;
                });

                return authorizers;
            }
        }

        /// <summary>
        /// TimeSpan.ToString uses the "hh:mm:ss" form. For example, 9 and 5 in the spin buttons
        /// give "09:05:00", and the seconds are always zero.
        /// </summary>
        private string StartTime => new TimeSpan(this.spinStartHour.ValueAsInt, this.spinStartMinute.ValueAsInt, 0).ToString();

        private string EndTime => new TimeSpan(this.spinEndHour.ValueAsInt, this.spinEndMinute.ValueAsInt, 0).ToString();

        /// <summary>
        /// An entry in the temporary access authorizer list, either a role or a user, identified by
        /// ID. ToString returns Name so the object displays as its name.
        /// </summary>
        private sealed class Authorizer
        {
            public Authorizer(string name, Guid id, bool isRole = false)
            {
                this.Name = name;
                this.ID = id;
                this.IsRole = isRole;
            }

            public Guid ID { get; private set; }

            public bool IsRole { get; private set; }

            public string Name { get; private set; }

            public override string ToString()
            {
                return this.Name;
            }
        }

        #endregion

        public void OptionChanged(string optionName, object option)
        {
            // Only the "documentDataMode" option carrying a DocumentDataMode value is handled. Any
            // other option is ignored.
            if (optionName == "documentDataMode" && option is DocumentDataMode dataMode)
            {
                this.currentDocumentDataMode = dataMode;
                SetControlStates();
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The seal check runs before any field is written, so returning false leaves
            // connectionToSave unchanged.
            var sealedState = this.cbSealedState.GetSelectedValue<SealState>();

            // The permission check applies only when the state changes to Sealed. Keeping an entry
            // sealed, or unsealing it, skips the check.
            if (this.Connection.SealState != sealedState && sealedState == SealState.Sealed)
            {
                // The check uses the edited connection's ID through ConnectionManager.DataSource,
                // not through this view's dataSource.
                if (!ConnectionManager.DataSource.CanSealConnection(this.Connection.ID.ToString()))
                {
                    UIManager.ShowErrorMessage(MsgResources.ThisEntryCannotBeSealedBecauseItIsReferencedByAnotherEntry);
                    return false;
                }
            }

            connectionToSave.SealState = sealedState;

            // Each combo value is written only when the combo has an active row. Without a
            // selection, the target property keeps whatever value connectionToSave already held.
            if (this.cbCheckoutMode.GetActiveIter(out TreeIter iter))
            {
                connectionToSave.Security.CheckOutMode = (CheckOutMode) this.storeCheckoutMode.GetValue(iter, COMBOBOX_STORE_OBJECT);
            }

            if (this.cbCheckoutPrompt.GetActiveIter(out TreeIter iter2))
            {
                connectionToSave.Security.CheckOutCommentMode = (CheckOutCommentMode) this.storeCheckoutPrompt.GetValue(iter2, COMBOBOX_STORE_OBJECT);
            }

            if (this.cbAllowOffline.GetActiveIter(out TreeIter iter3))
            {
                connectionToSave.Security.AllowOffline = (AllowOffline) this.storeAllowOffline.GetValue(iter3, COMBOBOX_STORE_OBJECT);
            }

            if (this.cbSynchronizeDocumentToOffline.GetActiveIter(out TreeIter iter4))
            {
                connectionToSave.Security.SynchronizeDocumentToOfflineMode = (SynchronizeDocumentToOfflineMode) this.storeSynchronizeDocumentToOffline.GetValue(iter4, COMBOBOX_STORE_OBJECT);
            }

            if (this.cbSynchronizeDocumentationToOffline.GetActiveIter(out TreeIter iter5))
            {
                connectionToSave.Security.SynchronizeDocumentationToOfflineMode = (SynchronizeDocumentationToOfflineMode) this.storeSynchronizeDocumentationToOffline.GetValue(iter5, COMBOBOX_STORE_OBJECT);
            }

            if (this.cbTemporaryAccessMode.GetActiveIter(out TreeIter tempAccessIter5))
            {
                connectionToSave.Security.TemporaryAccessMode = (TemporaryAccessMode) ((ListStore) this.cbTemporaryAccessMode.Model).GetValue(tempAccessIter5, COMBOBOX_STORE_OBJECT);
            }

            if (this.cbTemporaryAccessAuthorizers.GetActiveIter(out TreeIter tempAccessIter6))
            {
                connectionToSave.Security.TemporaryAccessAuthorizer = (TemporaryAccessAuthorizer) ((ListStore) this.cbTemporaryAccessAuthorizers.Model).GetValue(tempAccessIter6, COMBOBOX_STORE_OBJECT);
            }

            // Replaces the stored IDs with the current list rows, formatted as Guid strings. An
            // empty list produces an empty array.
            connectionToSave.Security.TemporaryAccessAuthorizerIDs = this.CurrentAuthorizers?.Select(u => u.ID.ToString()).ToArray();

            if (this.cbDays.GetActiveIter(out TreeIter iter7))
            {
                connectionToSave.Security.TimeBasedUsageDays = (TimeBasedConnectionUsageDays) this.storeDays.GetValue(iter7, COMBOBOX_STORE_OBJECT);
            }

            // Day flags are saved only for Custom. For any other days value, SelectedDayOfWeek is
            // saved as 0 even if checkboxes are ticked. For example, Custom with Monday and Friday
            // ticked stores Monday|Friday.
            Days tempDays = 0;

            if (connectionToSave.Security.TimeBasedUsageDays == TimeBasedConnectionUsageDays.Custom)
            {
                if (this.chkMonday.Active)
                {
                    tempDays |= Days.Monday;
                }

                if (this.chkTuesday.Active)
                {
                    tempDays |= Days.Tuesday;
                }

                if (this.chkWednesday.Active)
                {
                    tempDays |= Days.Wednesday;
                }

                if (this.chkThursday.Active)
                {
                    tempDays |= Days.Thursday;
                }

                if (this.chkFriday.Active)
                {
                    tempDays |= Days.Friday;
                }

                if (this.chkSaturday.Active)
                {
                    tempDays |= Days.Saturday;
                }

                if (this.chkSunday.Active)
                {
                    tempDays |= Days.Sunday;
                }
            }

            connectionToSave.Security.SelectedDayOfWeek = (int) tempDays;

            if (this.cbTime.GetActiveIter(out TreeIter iter8))
            {
                connectionToSave.Security.TimeBasedUsageHours = (TimeBasedConnectionUsageHours) this.storeTime.GetValue(iter8, COMBOBOX_STORE_OBJECT);
            }

            // Custom hours store the spin button times. Any other choice clears both times to
            // empty strings, which LoadSettings later reads back as a failed parse.
            if (connectionToSave.Security.TimeBasedUsageHours == TimeBasedConnectionUsageHours.Custom)
            {
                connectionToSave.Security.TimeBasedUsageStartTime = this.StartTime;
                connectionToSave.Security.TimeBasedUsageEndTime = this.EndTime;
            }
            else
            {
                connectionToSave.Security.TimeBasedUsageStartTime = string.Empty;
                connectionToSave.Security.TimeBasedUsageEndTime = string.Empty;
            }

            // The password variable flag is written only when the data source setting does not
            // disable it and the user either owns a private entry or may view its password.
            // Otherwise the existing value is left unchanged.
            if (!ConnectionManager.DataSourceSettings.DisablePasswordVariable)
            {
                if (this.Connection.IsPrivate || this.dataSource.Engine.Role.CanViewPassword(this.Connection))
                {
                    connectionToSave.AllowPasswordVariable = this.chkAllowPasswordInVariable.Active;
                }
            }

            // Unlike the other combos, the approval fields are written whether or not a row is
            // active, through GetSelectedValue.
            connectionToSave.Security.ConnectionApprovalConfirmationMode = this.cbConnectionApprovalConfirmationMode.GetSelectedValue<ConnectionApprovalConfirmationMode>();
            connectionToSave.Security.ConnectionApprovalConfirmationType = this.cbConnectionApprovalConfirmationType.GetSelectedValue<ConnectionApprovalConfirmationType>();

            return true;
        }

        #region Private method

        private void LoadSettings()
        {
            // Document-type entries get a separate set of choices and labels. Their Inherit
            // entries for checkout mode and temporary access are labelled as Default with a fixed
            // fallback, rather than with the root's value.
            if (this.Connection.ConnectionType == ConnectionType.Document)
            {
                this.cbCheckoutMode.PopulateLocalized<CheckOutMode>(value => value == CheckOutMode.Inherit,
                    [CheckOutMode.NotSupported], new()
                    {
                        { CheckOutMode.Inherit, $"{BusinessResources.CheckOutMode_Default} ({BusinessResources.CheckOutMode_Optional})" }
                    });

                this.cbCheckoutPrompt.PopulateLocalized<CheckOutCommentMode>(value => value == CheckOutCommentMode.Disabled, [CheckOutCommentMode.Inherit, CheckOutCommentMode.Unsupported]);
                this.cbAllowOffline.PopulateLocalized<AllowOffline>(value => value == AllowOffline.Disabled, [AllowOffline.Inherit, AllowOffline.Unsupported]);

                this.cbSynchronizeDocumentToOffline.PopulateLocalized<SynchronizeDocumentToOfflineMode>(value => value == SynchronizeDocumentToOfflineMode.Manual,
                    [SynchronizeDocumentToOfflineMode.Inherit, SynchronizeDocumentToOfflineMode.ByName]);
                this.cbSynchronizeDocumentationToOffline.PopulateLocalized<SynchronizeDocumentationToOfflineMode>(value => value == SynchronizeDocumentationToOfflineMode.Manual,
                    [SynchronizeDocumentationToOfflineMode.Inherit, SynchronizeDocumentationToOfflineMode.ByName]);

                // Only a non-Inherit stored value is selected here. The label for the Inherit
                // entry is set further down for both branches.
                if (this.Connection.Security.SynchronizeDocumentToOfflineMode != SynchronizeDocumentToOfflineMode.Inherit)
                {
                    this.cbSynchronizeDocumentToOffline.SetValue(value => value == this.Connection.Security.SynchronizeDocumentToOfflineMode);
                }

                this.cbTemporaryAccessMode.PopulateLocalized<TemporaryAccessMode>(value => value == TemporaryAccessMode.Inherit,
                    [TemporaryAccessMode.NotSet], new()
                    {
                        { TemporaryAccessMode.Inherit, $"{BusinessResources.TemporaryAccessMode_Default} ({BusinessResources.TemporaryAccessMode_Denied})" }
                    });

                this.cbTemporaryAccessAuthorizers.PopulateLocalized<TemporaryAccessAuthorizer>(value => value == TemporaryAccessAuthorizer.Inherit,
                    [TemporaryAccessAuthorizer.NotSet], new()
                    {
                        { TemporaryAccessAuthorizer.Inherit, $"{BusinessResources.TemporaryAccessAuthorizer_Default} ({BusinessResources.TemporaryAccessAuthorizer_AdministratorOnly})" }
                    });

                this.cbDays.PopulateLocalized<TimeBasedConnectionUsageDays>(
                    value => value == TimeBasedConnectionUsageDays.Datasource,
                    [TimeBasedConnectionUsageDays.Inherit, TimeBasedConnectionUsageDays.Never]);

                // Changes the connection object itself, not only the view. A stored Never becomes
                // Datasource, so the SetValue call on cbDays further down selects Datasource.
                if (this.Connection.Security.TimeBasedUsageDays == TimeBasedConnectionUsageDays.Never)
                    this.Connection.Security.TimeBasedUsageDays = TimeBasedConnectionUsageDays.Datasource;

                // These two combos are populated again after the branch for every connection type,
                // so the later calls determine their final contents.
                this.cbConnectionApprovalConfirmationMode.PopulateLocalized<ConnectionApprovalConfirmationMode>(value => value == this.Connection.Security.ConnectionApprovalConfirmationMode);
                this.cbConnectionApprovalConfirmationType.PopulateLocalized<ConnectionApprovalConfirmationType>(value => value == this.Connection.Security.ConnectionApprovalConfirmationType, [ConnectionApprovalConfirmationType.AlwaysOn, ConnectionApprovalConfirmationType.NoChange]);
            }
            else
            {
                this.cbCheckoutMode.PopulateLocalized<CheckOutMode>(value => value == this.Connection.Security.CheckOutMode);
                this.cbCheckoutPrompt.PopulateLocalized<CheckOutCommentMode>(value => value == CheckOutCommentMode.Disabled);
                this.cbAllowOffline.PopulateLocalized<AllowOffline>(value => value == AllowOffline.Disabled);
                this.cbSynchronizeDocumentToOffline.PopulateLocalized<SynchronizeDocumentToOfflineMode>(value => value == this.Connection.Security.SynchronizeDocumentToOfflineMode);
                this.cbSynchronizeDocumentationToOffline.PopulateLocalized<SynchronizeDocumentationToOfflineMode>(value => value == SynchronizeDocumentationToOfflineMode.Manual);

                // For other entries, the Inherit label shows the root connection's current
                // temporary access value. The authorizer combo below does the same.
                this.cbTemporaryAccessMode.PopulateLocalized<TemporaryAccessMode>(value => value == this.Connection.Security.TemporaryAccessMode,
                    null, new()
                    {
                        { TemporaryAccessMode.Inherit, $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(RootConnectionManager.RootConnection.Security.TemporaryAccessMode)})" }
                    });

                this.cbTemporaryAccessAuthorizers.PopulateLocalized<TemporaryAccessAuthorizer>(value => value == this.Connection.Security.TemporaryAccessAuthorizer,
                    null, new()
                    {
                        { TemporaryAccessAuthorizer.Inherit, $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(RootConnectionManager.RootConnection.Security.TemporaryAccessAuthorizer)})" }
                    });

                this.cbDays.PopulateLocalized<TimeBasedConnectionUsageDays>(value => value == TimeBasedConnectionUsageDays.Datasource, [TimeBasedConnectionUsageDays.Inherit]);
            }

            // Selects the stored values after either branch has filled the combos.
            this.cbCheckoutPrompt.SetValue(value => value == this.Connection.Security.CheckOutCommentMode);
            this.cbAllowOffline.SetValue(value => value == this.Connection.Security.AllowOffline);
            this.cbSynchronizeDocumentationToOffline.SetValue(value => value == this.Connection.Security.SynchronizeDocumentationToOfflineMode);

            // Relabels each Inherit entry with the root label and the value it would inherit. The
            // two synchronize entries take their root values from OfflineManager for the current
            // UI engine instead of the root connection's Security.
            this.cbCheckoutPrompt.SetItemText(value => value == CheckOutCommentMode.Inherit, $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(RootConnectionManager.RootConnection.Security.CheckOutCommentMode)})");
            this.cbCheckoutMode.SetItemText(value => value == CheckOutMode.Inherit, $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(RootConnectionManager.RootConnection.Security.CheckOutMode)})");
            this.cbAllowOffline.SetItemText(value => value == AllowOffline.Inherit, $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(RootConnectionManager.RootConnection.Security.AllowOffline)})");
            this.cbSynchronizeDocumentToOffline.SetItemText(value => value == SynchronizeDocumentToOfflineMode.Inherit,
                $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(OfflineManager.RootSynchronizeDocumentToOfflineMode(EngineCurrencyManager.CurrentUIEngine))})");
            this.cbSynchronizeDocumentationToOffline.SetItemText(value => value == SynchronizeDocumentationToOfflineMode.Inherit,
                $"{UIResources.lblRoot} ({LocalizationManager.GetEnumText(OfflineManager.RootSynchronizeDocumentationToOfflineMode(EngineCurrencyManager.CurrentUIEngine))})"
            );

            // The list is rebuilt from scratch so that repeated loads do not duplicate rows.
            this.storeCurrentAuthorizers.Clear();

            // Each stored ID is tried first as a role, then as a user whose ID string matches
            // exactly. An ID that matches neither gets no row, so the next save drops it from
            // TemporaryAccessAuthorizerIDs.
            foreach (string id in this.Connection.Security.TemporaryAccessAuthorizerIDs)
            {
                //Role
                var entityAuthorizer = this.dataSource.Context.Role.GetRole(id);

                if (entityAuthorizer is not null)
                {
                    this.AddAuthorizer(new Authorizer(entityAuthorizer.Display, entityAuthorizer.ID, true), true);
                    continue;
                }

                //User
                var userAuthorizer = this.dataSource.Context.User.GetUsersList().FirstOrDefault(u => string.Equals(u.ID.ToString(), id));

                if (userAuthorizer is not null)
                {
                    this.AddAuthorizer(new Authorizer(userAuthorizer.Name, userAuthorizer.ID, false), false);
                }
            }

            // The Datasource entry shows which days value the data source settings would apply.
            this.cbDays.SetItemText(value => value == TimeBasedConnectionUsageDays.Datasource,
                $"{BusinessResources.TimeBasedConnectionUsageDays_Datasource} ({LocalizationManager.GetEnumText(ConnectionManager.DataSourceSettings.TimeBasedUsageDays)})");
            // The Datasource hours entry is labelled with the data source settings value, through
            // the same kind of text override used for the Inherit entries.
            this.cbTime.PopulateLocalized<TimeBasedConnectionUsageHours>(
                value => value == this.Connection.Security.TimeBasedUsageHours,
                [TimeBasedConnectionUsageHours.Inherit, TimeBasedConnectionUsageHours.Always],
                new()
                {
                    { TimeBasedConnectionUsageHours.Datasource, $"{BusinessResources.TimeBasedConnectionUsageHours_Datasource} ({LocalizationManager.GetEnumText(ConnectionManager.DataSourceSettings.TimeBasedUsageHours)})" }
                });
            // Runs after the relabelling of cbDays, and after the Never-to-Datasource rewrite for
            // document entries.
            this.cbDays.SetValue(value => value == this.Connection.Security.TimeBasedUsageDays);

            // Decodes the stored flags into the checkboxes. A value of 0 leaves every day
            // unchecked, and Monday|Friday ticks only those two boxes.
            Days tempdays = (Days) this.Connection.Security.SelectedDayOfWeek;
            this.chkMonday.Active = tempdays.HasFlag(Days.Monday);
            this.chkTuesday.Active = tempdays.HasFlag(Days.Tuesday);
            this.chkWednesday.Active = tempdays.HasFlag(Days.Wednesday);
            this.chkThursday.Active = tempdays.HasFlag(Days.Thursday);
            this.chkFriday.Active = tempdays.HasFlag(Days.Friday);
            this.chkSaturday.Active = tempdays.HasFlag(Days.Saturday);
            this.chkSunday.Active = tempdays.HasFlag(Days.Sunday);

            // If parsing fails, for example because the string is empty, starttime stays at its
            // default and the start spins show 0:00. A stored "09:05:00" gives 9 and 5.
            DateTime.TryParse(this.Connection.Security.TimeBasedUsageStartTime, out DateTime starttime);
            this.spinStartHour.Value = starttime.Hour;
            this.spinStartMinute.Value = starttime.Minute;

            // An end time that cannot be parsed defaults to 23:59, so a new custom range covers
            // the whole day.
            if (DateTime.TryParse(this.Connection.Security.TimeBasedUsageEndTime, out DateTime endtime))
            {
                this.spinEndHour.Value = endtime.Hour;
                this.spinEndMinute.Value = endtime.Minute;
            }
            else
            {
                this.spinEndHour.Value = 23;
                this.spinEndMinute.Value = 59;
            }

            this.chkAllowPasswordInVariable.Active = this.Connection.AllowPasswordVariable;

            this.cbConnectionApprovalConfirmationMode.PopulateLocalized<ConnectionApprovalConfirmationMode>(value => value == this.Connection.Security.ConnectionApprovalConfirmationMode);
            this.cbConnectionApprovalConfirmationType.PopulateLocalized<ConnectionApprovalConfirmationType>(value => value == this.Connection.Security.ConnectionApprovalConfirmationType, [ConnectionApprovalConfirmationType.AlwaysOn]);

            // The list passed depends on the current seal state: Inherit for an unsealed entry,
            // Unsealed for any other state.
            this.cbSealedState.PopulateLocalized<SealState>(this.Connection.SealState, this.Connection.SealState == SealState.Unsealed ? [SealState.Inherit] : [SealState.Unsealed]);
        }

        /// <summary>
        /// Rows hold the display name, the Authorizer object at TREEVIEW_STORE_OBJECT, and a
        /// user-group or user label chosen by isRole. Every caller passes the same flag as the
        /// authorizer's IsRole.
        /// </summary>
        private void AddAuthorizer(Authorizer authorizer, bool isRole)
        {
            this.storeCurrentAuthorizers.AppendValues(
                authorizer.Name,
                authorizer,
                isRole ? UIResources.lblUserGroup : UIResources.lblUser);
        }

        private void OnButAdd(object sender, EventArgs args)
        {
            // The dialog is disposed when the method returns. Current roles are preselected by
            // name and users by name plus "|u".
            using var window = new SecurityRoleBrowserWindow(this.dataSource.Engine);
            window.LoadUserRolesToSelection(this.CurrentAuthorizers?.Select(u => u.IsRole ? u.Name : $"{u.Name}|u").ToArray());

            // Any response other than Ok leaves the list unchanged.
            if (window.Run() != (int) ResponseType.Ok)
            {
                return;
            }

            // Roles and users are fetched once, before the loop, and not once per selected item.
            var roles = this.dataSource.Context.Role.GetAllRoles();
            var users = this.dataSource.Context.User.GetUsersList().ToArray();

            // Selected names are matched case-insensitively against role display names or user
            // names. Unknown names are skipped, and an ID already in the list is not added again.
            foreach (var item in window.Selection)
            {
                if (item.IsRole)
                {
                    var role = roles?.FirstOrDefault(r => string.Equals(r.Display, item.Name, StringComparison.OrdinalIgnoreCase));

                    if (role is not null
                        && (this.CurrentAuthorizers == null || !this.CurrentAuthorizers.Any(x => x.ID == role.ID)))
                    {
                        this.AddAuthorizer(new Authorizer(role.Display, role.ID, true), true);
                    }
                }
                else
                {
                    var user = users?.FirstOrDefault(u => string.Equals(u.Name, item.Name, StringComparison.OrdinalIgnoreCase));

                    if (user is not null)
                    {
                        if (this.CurrentAuthorizers == null || this.CurrentAuthorizers.All(x => x.ID != user.ID))
                        {
                            this.AddAuthorizer(new Authorizer(user.Name, user.ID, false), false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no row is selected, and asks for confirmation before deleting.
        /// </summary>
        private void OnButRemove(object sender, EventArgs args)
        {
            if (this.tvCurrentAuthorizers.Selection.CountSelectedRows() < 1)
            {
                return;
            }

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToRemoveTheSelectedAuthorizers))
            {
                // Rows are removed from last to first so that the remaining selected paths stay valid.
                foreach (var path in this.tvCurrentAuthorizers.Selection.GetSelectedRows().Reverse())
                {
                    if (this.storeCurrentAuthorizers.GetIter(out TreeIter iter, path))
                    {
                        this.storeCurrentAuthorizers.Remove(ref iter);
                    }
                }
            }
        }

        /// <summary>
        /// Any change of checkout mode reruns SetControlStates.
        /// </summary>
        private void OnCheckoutModeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnDaysChange(object sender, EventArgs args)
        {
            // Shows the day checkboxes only while Custom is selected. With no active row, the grid
            // keeps its current visibility.
            if (this.cbDays.GetActiveIter(out TreeIter iter))
            {
                this.gridDays.Visible = (TimeBasedConnectionUsageDays) this.storeDays.GetValue(iter, COMBOBOX_STORE_OBJECT) == TimeBasedConnectionUsageDays.Custom;
            }
        }

        private void OnTimeChange(object sender, EventArgs args)
        {
            // Shows the time spin buttons only while Custom is selected. With no active row, the
            // grid keeps its current visibility.
            if (this.cbTime.GetActiveIter(out TreeIter iter))
            {
                this.gridTime.Visible = (TimeBasedConnectionUsageHours) this.storeTime.GetValue(iter, COMBOBOX_STORE_OBJECT) == TimeBasedConnectionUsageHours.Custom;
            }
        }

        #endregion
    }
}

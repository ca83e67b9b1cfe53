/*
 * Provides the security settings page of a connection editor: it fills the combos and fields from
 * the edited connection when it is built, and writes them back in SaveInConnection. The
 * constructor runs LoadSettings and then SetControlStates, which shows each frame only where the
 * entry type, data source and user allow it. Combo and tree rows hold their display text in column
 * 0 and the typed value in column 1, and every read goes through that column. The temporary access
 * authorizers are kept only as rows of storeCurrentAuthorizers: LoadSettings fills it from stored
 * IDs, the add and remove buttons edit it, and CurrentAuthorizers reads it back on save.
 * OptionChanged lets another page push a new document data mode so visibility updates at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections;

public partial class ConnectionSecuritySettingsView : BaseConnectionSettingsView, IOptionChangeAware
{
    /// <summary>
    /// Index of the column holding the typed enum value in each combo's ListStore; column 0 holds
    /// the text. Every GetValue on a combo store in this class reads this column, so changing the
    /// store layout means changing this value.
    /// </summary>
    private const int COMBOBOX_STORE_OBJECT = 1;
    /// <summary>
    /// Index of the Authorizer object in storeCurrentAuthorizers, matching AddAuthorizer, which
    /// appends name, Authorizer, type label in that order.
    /// </summary>
    private const int TREEVIEW_STORE_OBJECT = 1;

    /// <summary>
    /// These widgets are not assigned anywhere in this class; they must exist before the
    /// constructor body runs, because LoadSettings and SetControlStates use them at once.
    /// </summary>
    [UI] private readonly Frame frameGeneral;
    [UI] private readonly Label lblCheckoutMode;
    [UI] private readonly ComboBox cbCheckoutMode;
    [UI] private readonly ListStore storeCheckoutMode;
    [UI] private readonly Label lblCheckoutPrompt;
    [UI] private readonly ComboBox cbCheckoutPrompt;
    [UI] private readonly ListStore storeCheckoutPrompt;
    [UI] private readonly Label lblMultipleCheckouts;
    [UI] private readonly ComboBox cbMultipleCheckoutsMode;
    [UI] private readonly SpinButton sbMultipleCheckouts;
    [UI] private readonly Frame frameOffline;
    [UI] private readonly Label lblAllowOffline;
    [UI] private readonly ComboBox cbAllowOffline;
    [UI] private readonly ListStore storeAllowOffline;
    [UI] private readonly Label lblSynchronizeDocumentToOffline;
    [UI] private readonly ComboBox cbSynchronizeDocumentToOffline;
    [UI] private readonly ListStore storeSynchronizeDocumentToOffline;
    [UI] private readonly Label lblSynchronizeDocumentationToOffline;
    [UI] private readonly ComboBox cbSynchronizeDocumentationToOffline;
    [UI] private readonly ListStore storeSynchronizeDocumentationToOffline;
    [UI] private readonly ComboBox cbTemporaryAccessMode;
    [UI] private readonly ComboBox cbTemporaryAccessAuthorizers;
    [UI] private readonly Frame frameTemporaryAccess;
    [UI] private readonly ListStore storeCurrentAuthorizers;
    [UI] private readonly SizeGroup sgCurrentAuthorizers;
    [UI] private readonly TreeView tvCurrentAuthorizers;
    [UI] private readonly Frame frameApprovalConfirmation;
    [UI] private readonly ComboBox cbConnectionApprovalConfirmationType;
    [UI] private readonly ComboBox cbConnectionApprovalConfirmationMode;
    [UI] private readonly Frame frameTimeBasedUsage;
    [UI] private readonly ComboBox cbDays;
    [UI] private readonly ListStore storeDays;
    [UI] private readonly Grid gridDays;
    [UI] private readonly CheckButton chkMonday;
    [UI] private readonly CheckButton chkTuesday;
    [UI] private readonly CheckButton chkWednesday;
    [UI] private readonly CheckButton chkThursday;
    [UI] private readonly CheckButton chkFriday;
    [UI] private readonly CheckButton chkSaturday;
    [UI] private readonly CheckButton chkSunday;
    [UI] private readonly ComboBox cbTime;
    [UI] private readonly ListStore storeTime;
    [UI] private readonly Grid gridTime;
    [UI] private readonly SpinButton spinStartHour;
    [UI] private readonly SpinButton spinStartMinute;
    [UI] private readonly SpinButton spinEndHour;
    [UI] private readonly SpinButton spinEndMinute;
    [UI] private readonly Frame framePassword;
    [UI] private readonly CheckButton chkAllowPasswordInVariable;
    [UI] private readonly Frame frameSeal;
    [UI] private readonly ComboBox cbSealedState;
    [UI] private readonly Image imgWarning;

    /// <summary>
    /// Engine's data source, captured once; it resolves roles and users for authorizers and answers
    /// the offline and password permission checks.
    /// </summary>
    private readonly BaseConnectionDataSource dataSource;

    /// <summary>
    /// Document data mode that decides whether the document offline sync row is shown; it starts
    /// from the connection's document and is replaced by OptionChanged.
    /// </summary>
    private DocumentDataMode currentDocumentDataMode;

    public ConnectionSecuritySettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection, ConnectionEditMode.AdvancedMode)
    {
        // Set before SetControlStates runs below, which reads it to decide the document offline
        // row.
        this.currentDocumentDataMode = Connection.Document.DocumentDataMode;

        this.imgWarning.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Warning, ImagePaletteType.SecurityGold);
        this.imgWarning.TooltipText = MsgResources.OnceSealedThisEntryWillNeedToBeUnsealedToOpenItWhichSendsANotificationToAdministrators;

        // Must be assigned before LoadSettings and SetControlStates: both reach dataSource, for
        // role and user lookup and for IsOfflineSupported.
        dataSource = Engine.DataSource;
        LoadSettings();
        SetControlStates();
        
    }

    public bool IsMyDefaultCredentialsMode { get; set; }
    public bool IsMyDefaultPrivateKeyMode { get; set; }
    public bool IsMyDefaultPrivilegedAccountMode { get; set; }

    /// <summary>
    /// When none of these four hold, the whole page is made insensitive; temporary access has its
    /// own check and does not count here.
    /// </summary>
    private bool IsAvailable => IsStateSupported || IsTimeBasedSupported || IsOfflineSupported || IsOtherSupported;
    /// <summary>
    /// Offline settings apply only if the data source allows offline and the connection is not
    /// being edited in the private context.
    /// </summary>
    private bool IsOfflineSupported => dataSource.AllowOffline(dataSource.Engine, OfflineMode.AllowOffline) && !PrivateConnectionManager.IsCurrent;
    /// <summary>
    /// Gates the approval confirmation and password frames: contacts, documents, data entries,
    /// groups and screen recorder entries are excluded.
    /// </summary>
    private bool IsOtherSupported => !ConnectionDefinitionManager.IsContactType(Connection) && !ConnectionDefinitionManager.IsDocumentType(Connection) && !ConnectionDefinitionManager.IsDataEntryType(Connection) && !ConnectionDefinitionManager.IsGroupType(Connection) && Connection.ConnectionType != ConnectionType.ScreenRecorderEntry;
    /// <summary>
    /// Check-out settings need data source support for connection state, and are hidden for private
    /// connections and legacy child entries.
    /// </summary>
    private bool IsStateSupported => ConnectionStateManager.IsSupported(Engine) && !PrivateConnectionManager.IsCurrent && !Connection.IsChildLegacy;
    private bool IsTemporaryAccessSupported => TemporaryAccessManager.IsSupported(Engine) && !DataSourceManager.IsHub;
    /// <summary>
    /// Time-based usage applies to every type except contacts, documents, credentials and data
    /// entries.
    /// </summary>
    private bool IsTimeBasedSupported => !ConnectionDefinitionManager.IsContactType(Connection) && !ConnectionDefinitionManager.IsDocumentType(Connection) && !ConnectionDefinitionManager.IsCredentialType(Connection) && !ConnectionDefinitionManager.IsDataEntryType(Connection);
    /// <summary>
    /// Builds a new list from the tree store on each read, so callers get a snapshot; later edits
    /// to the store do not change a list already returned.
    /// </summary>
    private IEnumerable<Authorizer> CurrentAuthorizers
    {
        get
        {
            var authorizers = new List<Authorizer>();

            storeCurrentAuthorizers.Foreach((model, path, iter) =>
            {
                authorizers.Add(model.GetValue(iter, TREEVIEW_STORE_OBJECT) as Authorizer);

                // Returning false keeps Foreach walking; true would stop at the current row.
                return false;
            });

            return authorizers;
        }
    }

    /// <summary>
    /// Formats the custom start as a TimeSpan string, e.g. 8 h and 30 min gives "08:30:00", which
    /// LoadSettings later parses back with DateTime.TryParse.
    /// </summary>
    private string StartTime
    {
        get
        {
            var start = new TimeSpan(spinStartHour.ValueAsInt, spinStartMinute.ValueAsInt, 0);

            return start.ToString();
        }
    }

    /// <summary>
    /// Same format as StartTime, e.g. 23 h and 59 min gives "23:59:00".
    /// </summary>
    private string EndTime
    {
        get
        {
            var end = new TimeSpan(spinEndHour.ValueAsInt, spinEndMinute.ValueAsInt, 0);

            return end.ToString();
        }
    }

    /// <summary>
    /// Only the "documentDataMode" option with a DocumentDataMode value is handled; any other name
    /// or value type is ignored and leaves the view unchanged.
    /// </summary>
    public void OptionChanged(string optionName, object option)
    {
        if (optionName == "documentDataMode" && option is DocumentDataMode selectedDataMode)
        {
            this.currentDocumentDataMode = selectedDataMode;
            this.SetControlStates();
        }
    }

    /// <summary>
    /// Copies the widget state onto connectionToSave. Combos read through GetActiveIter leave their
    /// field untouched when nothing is active; the GetSelectedValue combos are always written.
    /// Always returns true.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.SealState = cbSealedState.GetSelectedValue<SealState>();

        if (cbCheckoutMode.GetActiveIter(out var iter))
        {
            connectionToSave.Security.CheckOutMode = (CheckOutMode)storeCheckoutMode.GetValue(iter, COMBOBOX_STORE_OBJECT);
        }

        if (cbCheckoutPrompt.GetActiveIter(out var iterPrompt))
        {
            connectionToSave.Security.CheckOutCommentMode = (CheckOutCommentMode)storeCheckoutPrompt.GetValue(iterPrompt, COMBOBOX_STORE_OBJECT);
        }


        connectionToSave.Security.MultipleCheckoutsMode = cbMultipleCheckoutsMode.GetSelectedValue<MultipleCheckoutsMode>();
        connectionToSave.Security.MultipleCheckoutsMaximumCount = sbMultipleCheckouts.ValueAsInt;
        
        if (cbAllowOffline.GetActiveIter(out var iterAllowOffline))
        {
            connectionToSave.Security.AllowOffline = (AllowOffline) storeAllowOffline.GetValue(iterAllowOffline, COMBOBOX_STORE_OBJECT);
        }

        if (cbSynchronizeDocumentToOffline.GetActiveIter(out var iterSynchronizeDatabaseToOffline))
        {
            connectionToSave.Security.SynchronizeDocumentToOfflineMode = (SynchronizeDocumentToOfflineMode) storeSynchronizeDocumentToOffline.GetValue(iterSynchronizeDatabaseToOffline, COMBOBOX_STORE_OBJECT);
        }

        if (cbSynchronizeDocumentationToOffline.GetActiveIter(out var iterSynchronizeDocToOffline))
        {
            connectionToSave.Security.SynchronizeDocumentationToOfflineMode = (SynchronizeDocumentationToOfflineMode) storeSynchronizeDocumentationToOffline.GetValue(iterSynchronizeDocToOffline, COMBOBOX_STORE_OBJECT);
        }

        connectionToSave.Security.TemporaryAccessMode = cbTemporaryAccessMode.GetSelectedValue<TemporaryAccessMode>();
        
        if (cbTemporaryAccessAuthorizers.GetActiveIter(out var iterTemporaryAccessAuthorizers))
        {
            // This combo has no store field of its own, so its model is cast to ListStore to read
            // the value column.
            connectionToSave.Security.TemporaryAccessAuthorizer = (TemporaryAccessAuthorizer)((ListStore)cbTemporaryAccessAuthorizers.Model).GetValue(iterTemporaryAccessAuthorizers, COMBOBOX_STORE_OBJECT);
        }

        // Authorizers are saved as ID strings in store order; roles and users are mixed in the
        // same array, and LoadSettings tells them apart by trying roles first.
        connectionToSave.Security.TemporaryAccessAuthorizerIDs = CurrentAuthorizers?.Select(u => u.ID.ToString())?.ToArray();

        if (cbDays.GetActiveIter(out var iterTimeBasedUsageDays))
        {
            connectionToSave.Security.TimeBasedUsageDays = (TimeBasedConnectionUsageDays) storeDays.GetValue(iterTimeBasedUsageDays, COMBOBOX_STORE_OBJECT);
        }

        // The day mask starts empty and is filled only for CustomDays, so any other choice saves
        // SelectedDayOfWeek as Days.None. With Monday and Friday ticked it saves Monday | Friday.
        Days days = Days.None;
        if (connectionToSave.Security.TimeBasedUsageDays == TimeBasedConnectionUsageDays.CustomDays)
        {
            if (this.chkMonday.Active)
            {
                days |= Days.Monday;
            }
            if (this.chkTuesday.Active)
            {
                days |= Days.Tuesday;
            }
            if (this.chkWednesday.Active)
            {
                days |= Days.Wednesday;
            }
            if (this.chkThursday.Active)
            {
                days |= Days.Thursday;
            }
            if (this.chkFriday.Active)
            {
                days |= Days.Friday;
            }
            if (this.chkSaturday.Active)
            {
                days |= Days.Saturday;
            }
            if (this.chkSunday.Active)
            {
                days |= Days.Sunday;
            }
        }

        connectionToSave.Security.SelectedDayOfWeek = (int)days;

        if (cbTime.GetActiveIter(out var iterTime))
        {
            connectionToSave.Security.TimeBasedUsageHours = (TimeBasedConnectionUsageHours) storeTime.GetValue(iterTime, COMBOBOX_STORE_OBJECT);
        }
        // This reads the value just stored, or the earlier one if cbTime had no active item. Start
        // and end strings are kept only for CustomHours; otherwise both become empty, and
        // LoadSettings then shows 00:00 to 23:59.
        if (connectionToSave.Security.TimeBasedUsageHours == TimeBasedConnectionUsageHours.CustomHours)
        {
            connectionToSave.Security.TimeBasedUsageStartTime = StartTime;
            connectionToSave.Security.TimeBasedUsageEndTime = EndTime;
        }
        else
        {
            connectionToSave.Security.TimeBasedUsageStartTime = string.Empty;
            connectionToSave.Security.TimeBasedUsageEndTime = string.Empty;
        }

        // The password flag is written only when the data source allows password variables and the
        // user owns the entry privately or may view its password; otherwise the stored flag is
        // left as it was.
        if (!ConnectionManager.DataSourceSettings.DisablePasswordVariable)
        {
            if (this.Connection.IsPrivate || dataSource.Engine.Role.CanViewPassword(this.Connection))
            {
                connectionToSave.AllowPasswordVariable = chkAllowPasswordInVariable.Active;
            }
        }

        connectionToSave.Security.ConnectionApprovalConfirmationMode = cbConnectionApprovalConfirmationMode.GetSelectedValue<ConnectionApprovalConfirmationMode>();
        connectionToSave.Security.ConnectionApprovalConfirmationType = cbConnectionApprovalConfirmationType.GetSelectedValue<ConnectionApprovalConfirmationType>();

        return true;
    }

    /// <summary>
    /// Fills every widget from Connection. Screen recorder entries get reduced option sets with
    /// fixed text for the Default items; other types get their full enum lists with Default
    /// labelled by the root connection's value. Selections picked during populate are then replaced
    /// by the stored values.
    /// </summary>
    private void LoadSettings()
    {
        // For screen recorder entries most combos start on a fixed value instead of the stored
        // one, and the Default items are relabelled with a fixed description rather than the root
        // value.
        if (Connection.ConnectionType == ConnectionType.ScreenRecorderEntry)
        {
            cbCheckoutMode.PopulateLocalized(
                value => value == CheckOutMode.Default,
                new CheckOutMode[] { CheckOutMode.Locked },
                new Dictionary<CheckOutMode, string>
                {
                    { CheckOutMode.Default, $"{BusinessResources.CheckOutMode_Default} ({BusinessResources.CheckOutMode_Optional})" },
                });

            cbCheckoutPrompt.PopulateLocalized(value => value == CheckOutCommentMode.Optional, new CheckOutCommentMode[] { CheckOutCommentMode.Default, CheckOutCommentMode.Required });
            cbMultipleCheckoutsMode.PopulateLocalized(value => value == Connection.Security.MultipleCheckoutsMode, new MultipleCheckoutsMode[] { MultipleCheckoutsMode.On }, new Dictionary<MultipleCheckoutsMode, string>
            {
                    { MultipleCheckoutsMode.Default, $"{BusinessResources.MultipleCheckoutsMode_Default} ({BusinessResources.MultipleCheckoutsMode_Off})" },
            });
            cbAllowOffline.PopulateLocalized(value => value == AllowOffline.Connection, new AllowOffline[] { AllowOffline.Default, AllowOffline.ReadWrite });
            cbSynchronizeDocumentToOffline.PopulateLocalized(value => value == SynchronizeDocumentToOfflineMode.None, new SynchronizeDocumentToOfflineMode[] { SynchronizeDocumentToOfflineMode.Default, SynchronizeDocumentToOfflineMode.Attachment });
            cbSynchronizeDocumentationToOffline.PopulateLocalized(value => value == SynchronizeDocumentationToOfflineMode.None, new SynchronizeDocumentationToOfflineMode[] { SynchronizeDocumentationToOfflineMode.Default, SynchronizeDocumentationToOfflineMode.Connection });

            // Only a non-Default stored value overrides the None picked while populating, so a
            // Default setting shows as None for screen recorder entries.
            if (Connection.Security.SynchronizeDocumentToOfflineMode != SynchronizeDocumentToOfflineMode.Default)
            {
                cbSynchronizeDocumentToOffline.SelectValue<SynchronizeDocumentToOfflineMode>(value => value == Connection.Security.SynchronizeDocumentToOfflineMode);
            }

            cbTemporaryAccessMode.PopulateLocalized(value => value == TemporaryAccessMode.Default,
                new TemporaryAccessMode[] {TemporaryAccessMode.Revoked}, new Dictionary<TemporaryAccessMode, string>()
                {
                    {
                        TemporaryAccessMode.Default,
                        $"{BusinessResources.TemporaryAccessMode_Default} ({BusinessResources.TemporaryAccessMode_Denied})"
                    },
                }
            );

            cbTemporaryAccessAuthorizers.PopulateLocalized(value => value == TemporaryAccessAuthorizer.Default,
                new TemporaryAccessAuthorizer[] { TemporaryAccessAuthorizer.SecurityAdministrator}, new Dictionary<TemporaryAccessAuthorizer, string>()
                {
                    {
                        TemporaryAccessAuthorizer.Default,
                        $"{BusinessResources.TemporaryAccessAuthorizer_Default} ({BusinessResources.TemporaryAccessAuthorizer_AdministratorOnly})"
                    },
                }
            );

            cbDays.PopulateLocalized(value => value == TimeBasedConnectionUsageDays.Datasource, new TimeBasedConnectionUsageDays[] { TimeBasedConnectionUsageDays.Default, TimeBasedConnectionUsageDays.Everyday });

            // Changes the connection itself while loading: a stored Everyday becomes Datasource
            // before cbDays selects it below, so the combo shows Datasource and a later save
            // writes it.
            if (Connection.Security.TimeBasedUsageDays == TimeBasedConnectionUsageDays.Everyday)
            {
                Connection.Security.TimeBasedUsageDays = TimeBasedConnectionUsageDays.Datasource;
            }

            cbConnectionApprovalConfirmationMode.PopulateLocalized<ConnectionApprovalConfirmationMode>(value => value == Connection.Security.ConnectionApprovalConfirmationMode);
            cbConnectionApprovalConfirmationType.PopulateLocalized(value => value == Connection.Security.ConnectionApprovalConfirmationType, new ConnectionApprovalConfirmationType[] { ConnectionApprovalConfirmationType.On, ConnectionApprovalConfirmationType.OnIfSameUser });
        }
        else
        {
            cbCheckoutMode.PopulateLocalized<CheckOutMode>(value => value == Connection.Security.CheckOutMode);
            cbCheckoutPrompt.PopulateLocalized<CheckOutCommentMode>(value => value == CheckOutCommentMode.Optional);
            cbMultipleCheckoutsMode.PopulateLocalized(value => value == Connection.Security.MultipleCheckoutsMode, null, new Dictionary<MultipleCheckoutsMode, string>
            {
                { MultipleCheckoutsMode.Default, $@"{(UIResources.lblRoot)} ({(Engine.RootConnection?.Security.MultipleCheckoutsMode).GetEnumText()})" },
            });
            cbAllowOffline.PopulateLocalized<AllowOffline>(value => value == AllowOffline.Connection);
            cbSynchronizeDocumentToOffline.PopulateLocalized<SynchronizeDocumentToOfflineMode>(value => value == Connection.Security.SynchronizeDocumentToOfflineMode);
            cbSynchronizeDocumentationToOffline.PopulateLocalized<SynchronizeDocumentationToOfflineMode>(value => value == SynchronizeDocumentationToOfflineMode.None);
            cbTemporaryAccessMode.PopulateLocalized(value => value == Connection.Security.TemporaryAccessMode, null, new Dictionary<TemporaryAccessMode, string>()
            {
                { TemporaryAccessMode.Default, $@"{(UIResources.lblRoot)} ({Engine.RootConnection.Security.TemporaryAccessMode.GetEnumText()})" },
            });
            cbTemporaryAccessAuthorizers.PopulateLocalized(value => value == Connection.Security.TemporaryAccessAuthorizer, null, new Dictionary<TemporaryAccessAuthorizer, string>()
            {
                { TemporaryAccessAuthorizer.Default, $@"{(UIResources.lblRoot)} ({Engine.RootConnection.Security.TemporaryAccessAuthorizer.GetEnumText()})" },
            });
            cbDays.PopulateLocalized(value => value == TimeBasedConnectionUsageDays.Datasource, new[] { TimeBasedConnectionUsageDays.Default });
        }

        // Runs for every type, after the branch above: it overrides the placeholder selected while
        // populating with the stored value. E.g. cbCheckoutPrompt first selects Optional, then
        // moves to the stored mode.
        cbCheckoutPrompt.SelectValue<CheckOutCommentMode>(value => value == Connection.Security.CheckOutCommentMode);
        cbAllowOffline.SelectValue<AllowOffline>(value => value == Connection.Security.AllowOffline);
        cbSynchronizeDocumentationToOffline.SelectValue<SynchronizeDocumentationToOfflineMode>(value => value == Connection.Security.SynchronizeDocumentationToOfflineMode);
        sbMultipleCheckouts.Value = Connection.Security.MultipleCheckoutsMaximumCount;

        // Relabels each Default item as "root (value)" so the inherited value is visible; the
        // lookups read the root connection or the offline root settings of the current UI engine.
        cbCheckoutPrompt.SetItemText<CheckOutCommentMode>(value => value == CheckOutCommentMode.Default, $"{UIResources.lblRoot} ({Engine.RootConnection.Security.CheckOutCommentMode.GetEnumText()})");
        cbCheckoutMode.SetItemText<CheckOutMode>(value => value == CheckOutMode.Default, $"{UIResources.lblRoot} ({Engine.RootConnection.Security.CheckOutMode.GetEnumText()})");
        cbAllowOffline.SetItemText<AllowOffline>(value => value == AllowOffline.Default, $"{UIResources.lblRoot} ({Engine.RootConnection.Security.AllowOffline.GetEnumText()})");
        cbSynchronizeDocumentToOffline.SetItemText<SynchronizeDocumentToOfflineMode>(value => value == SynchronizeDocumentToOfflineMode.Default, $"{UIResources.lblRoot} ({OfflineManager.RootSynchronizeDocumentToOfflineMode(EngineCurrencyManager.CurrentUIEngine).GetEnumText()})");
        cbSynchronizeDocumentationToOffline.SetItemText<SynchronizeDocumentationToOfflineMode>(value => value == SynchronizeDocumentationToOfflineMode.Default, $"{UIResources.lblRoot} ({OfflineManager.RootSynchronizeDocumentationToOfflineMode(EngineCurrencyManager.CurrentUIEngine).GetEnumText()})");

        // Each stored ID is tried as a role first, then as a user by comparing ID strings; an ID
        // that matches neither is not added, and since saving rebuilds the list from this store,
        // it is dropped at the next save.
        storeCurrentAuthorizers.Clear();
        foreach (var id in Connection.Security.TemporaryAccessAuthorizerIDs)
        {
            var role = this.dataSource.Context.Role.GetRole(id);

            if (role != null)
            {
                //store in tree view with role name, id and type
                this.AddAuthorizer(new Authorizer(role.Display, role.ID, true), true);
                continue;
            }

            var user = this.dataSource.Context.User.GetUsersList().FirstOrDefault(u => string.Equals(u.ID.ToString(), id));

            if (user != null)
            {
                //store in tree view with role name, id and type
                this.AddAuthorizer(new Authorizer(user.Name, user.ID), false);
            }
        }

        // The Datasource day item shows the data source's own setting in brackets, e.g.
        // "Datasource (Everyday)".
        cbDays.SetItemText<TimeBasedConnectionUsageDays>(value => value == TimeBasedConnectionUsageDays.Datasource, $"{BusinessResources.TimeBasedConnectionUsageDays_Datasource} ({ConnectionManager.DataSourceSettings.TimeBasedUsageDays.GetEnumText()})");

        cbTime.PopulateLocalized(value => value == Connection.Security.TimeBasedUsageHours, new []{ TimeBasedConnectionUsageHours.Default, TimeBasedConnectionUsageHours.AlwaysAvailable}, new Dictionary<TimeBasedConnectionUsageHours, string>
        {
            { TimeBasedConnectionUsageHours.Datasource, $"{BusinessResources.TimeBasedConnectionUsageHours_Datasource} ({ConnectionManager.DataSourceSettings.TimeBasedUsageHours.GetEnumText()})" }
        });

        // cbDays was populated above, so its stored value can be selected only now.
        cbDays.SelectValue<TimeBasedConnectionUsageDays>(value => value == Connection.Security.TimeBasedUsageDays);

        // The bit mask is applied to all seven boxes at once; bits outside the seven days have no
        // box.
        var selectedDay = (Days)Connection.Security.SelectedDayOfWeek;
        this.chkMonday.Active = selectedDay.HasFlag(Days.Monday);
        this.chkTuesday.Active = selectedDay.HasFlag(Days.Tuesday);
        this.chkWednesday.Active = selectedDay.HasFlag(Days.Wednesday);
        this.chkThursday.Active = selectedDay.HasFlag(Days.Thursday);
        this.chkFriday.Active = selectedDay.HasFlag(Days.Friday);
        this.chkSaturday.Active = selectedDay.HasFlag(Days.Saturday);
        this.chkSunday.Active = selectedDay.HasFlag(Days.Sunday);

        // A failed parse, e.g. the empty string saved for non-custom hours, leaves start at
        // DateTime's default, so the start spins show 00:00.
        DateTime.TryParse(Connection.Security.TimeBasedUsageStartTime, out var start);
        spinStartHour.Value = start.Hour;
        spinStartMinute.Value = start.Minute;
        // Without a parsable end time the end defaults to 23:59, so an unset range covers the
        // whole day.
        if (DateTime.TryParse(Connection.Security.TimeBasedUsageEndTime, out var end))
        {
            spinEndHour.Value = end.Hour;
            spinEndMinute.Value = end.Minute;
        }
        else
        {
            spinEndHour.Value = 23;
            spinEndMinute.Value = 59;
        }

        chkAllowPasswordInVariable.Active = Connection.AllowPasswordVariable;

        cbConnectionApprovalConfirmationMode.PopulateLocalized<ConnectionApprovalConfirmationMode>(value => value == Connection.Security.ConnectionApprovalConfirmationMode);
        cbConnectionApprovalConfirmationType.PopulateLocalized(value => value == Connection.Security.ConnectionApprovalConfirmationType, new ConnectionApprovalConfirmationType[] { ConnectionApprovalConfirmationType.On });

        // Only the current seal state and its one alternative are offered: an unsealed entry can
        // be marked intended to be sealed, and any other state can go back to unsealed.
        cbSealedState.PopulateLocalized(Connection.SealState,
            Connection.SealState == SealState.Unsealed
                ? new SealState[] { SealState.IntendedToBeSealed }
                : new SealState[] { SealState.Unsealed });
    }

    /// <summary>
    /// Shows each section only where it applies (the Is...Supported rules above), enables the
    /// maximum count only when multiple checkouts are on, and offers the documents' offline copy
    /// only when a document entry holds its data (not a link or a URL).
    /// </summary>
    private void SetControlStates()
    {
        // Applies once at construction; afterwards only OptionChanged and the two combo handlers
        // call this again.
        Sensitive = IsAvailable;
        frameGeneral.Visible = IsStateSupported;
        frameOffline.Visible = IsOfflineSupported;
        frameTemporaryAccess.Visible = IsTemporaryAccessSupported;
        frameTimeBasedUsage.Visible = IsTimeBasedSupported;
        frameApprovalConfirmation.Visible = IsOtherSupported;
        framePassword.Visible = IsOtherSupported && !ConnectionManager.DataSourceSettings.DisablePasswordVariable;

        // Maximum count is editable only for MultipleCheckoutsMode.On; the value is still saved
        // when disabled.
        sbMultipleCheckouts.Sensitive = cbMultipleCheckoutsMode.GetSelectedValue<MultipleCheckoutsMode>() == MultipleCheckoutsMode.On;

        // Non-document entries always keep the row; documents hide it for Link or Url modes.
        var hasDocumentData = !ConnectionDefinitionManager.IsDocumentType(Connection)
            || (currentDocumentDataMode != DocumentDataMode.Link && currentDocumentDataMode != DocumentDataMode.Url);
        lblSynchronizeDocumentToOffline.Visible = hasDocumentData;
        cbSynchronizeDocumentToOffline.Visible = hasDocumentData;
    }

    /// <summary>
    /// Appends name, the Authorizer object and a user or user-group label as the three store
    /// columns; it does not check for duplicates, so callers must.
    /// </summary>
    private void AddAuthorizer(Authorizer authorizer, bool isRole)
    {
        storeCurrentAuthorizers.AppendValues(authorizer.Name, authorizer, isRole ? UIResources.lblUserGroup : UIResources.lblUser);
    }

    /// <summary>
    /// Opens the role browser preselected with the current authorizers, roles by name and users as
    /// "name|u", and after OK appends each new selection by matching its name to a role display
    /// name or a user name.
    /// </summary>
    private void OnButAdd(object sender, EventArgs args)
    {
        // The window is disposed when the method returns, on either path.
        using var window = new Windows.SecurityRoleBrowserWindow(dataSource.Engine);

        window.LoadUserRolesToSelection(CurrentAuthorizers?.Select(u => u.IsRole ? u.Name : $"{u.Name}|u")?.ToArray());

        // Any response other than OK, including closing the window, changes nothing.
        if (window.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        // Roles and users are fetched once, not per selected item.
        var roles = dataSource.Context.Role.GetAllRoles();
        var users = dataSource.Context.User.GetUsersList().ToArray();

        foreach (var item in window.Selection)
        {
            if (item.IsRole)
            {
                // Matched by display name, ignoring case; the first match wins, and the ID check
                // below skips roles already listed.
                var role = roles?.FirstOrDefault(r => string.Equals(r.Display, item.Name, StringComparison.OrdinalIgnoreCase));

                if (role != null && (CurrentAuthorizers == null || !CurrentAuthorizers.Any(x => x.ID == role.ID)))
                {
                    //store in tree view with role name, id and type
                    this.AddAuthorizer(new Authorizer(role.Display, role.ID, true), true);
                }

                continue;
            }

            // Users match on name, ignoring case; an ID already in the store is not added twice.
            var user = users?.FirstOrDefault(u => string.Equals(u.Name, item.Name, StringComparison.OrdinalIgnoreCase));

            if (user != null)
            {
                if (CurrentAuthorizers == null || CurrentAuthorizers.All(x => x.ID != user.ID))
                {
                    //store in tree view with role name, id and type
                    this.AddAuthorizer(new Authorizer(user.Name, user.ID), false);
                }
            }
        }
    }

    /// <summary>
    /// Removes the selected authorizer rows after a yes/no confirmation; with no selection it
    /// returns without asking.
    /// </summary>
    private void OnButRemove(object sender, EventArgs args)
    {
        if (tvCurrentAuthorizers.Selection.CountSelectedRows() < 1)
        {
            return;
        }

        if (UIManager.ShowYesNoQuestionMessage(MsgResources.AreYouSureYouWantToRemoveTheSelectedAuthorizers))
        {
            // Rows are removed last to first so that removing a row does not shift the paths of
            // rows still to be removed.
            foreach (var path in tvCurrentAuthorizers.Selection.GetSelectedRows().Reverse())
            {
                if (storeCurrentAuthorizers.GetIter(out var iter, path))
                {
                    storeCurrentAuthorizers.Remove(ref iter);
                }
            }
        }
    }

    /// <summary>
    /// Recomputes all visibility and sensitivity; SetControlStates has no per-control variant.
    /// </summary>
    private void OnCheckoutModeChange(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Shows the day check boxes only for CustomDays; with no active item the grid keeps its
    /// current visibility.
    /// </summary>
    private void OnDaysChange(object sender, EventArgs args)
    {
        if (!this.cbDays.GetActiveIter(out var iter))
        {
            return;
        }

        gridDays.Visible = ((TimeBasedConnectionUsageDays)storeDays.GetValue(iter, COMBOBOX_STORE_OBJECT)) == TimeBasedConnectionUsageDays.CustomDays;
    }

    /// <summary>
    /// Keeps the maximum count spin in step with the multiple checkouts choice.
    /// </summary>
    private void OnMultipleCheckoutsMode(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Shows the start and end spins only for CustomHours; with no active item the grid is left as
    /// it is.
    /// </summary>
    private void OnTimeChange(object sender, EventArgs args)
    {
        if (!this.cbTime.GetActiveIter(out var iter))
        {
            return;
        }

        gridTime.Visible = ((TimeBasedConnectionUsageHours)storeTime.GetValue(iter, COMBOBOX_STORE_OBJECT)) == TimeBasedConnectionUsageHours.CustomHours;
    }

    /// <summary>
    /// Row object for the authorizer tree: the name shown, the role or user ID that gets saved, and
    /// whether it is a role. Values are set once in the constructor.
    /// </summary>
    private sealed class Authorizer
    {
        /// <summary>
        /// isRole defaults to false, so user authorizers are built with two arguments.
        /// </summary>
        public Authorizer(string name, Guid id, bool isRole = false)
        {
            this.Name = name;
            this.ID = id;
            this.IsRole = isRole;
        }

        public Guid ID { get; private set; }

        public bool IsRole { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Returns Name, so the object shows as its name wherever it is turned into text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}

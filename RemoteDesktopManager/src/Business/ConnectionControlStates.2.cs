/*
 * Works out, once per selection, which actions and menu states apply to the entries an
 * IConnectionSource reports as selected. The constructor copies the source's selection, chooses an
 * engine, and then evaluates a long run of flags in a fixed order, because later flags read
 * earlier ones such as Connection, HasValidConnection, IsSingle, IsRootSelected and SupportOpen.
 * Most results are stored in private-setter properties and act as a snapshot for that moment. A
 * smaller group of members (the check-out, contact, session-type and clipboard properties, plus
 * the methods that take an engine) run their logic each time they are read. Some values are
 * computed lazily and cached on first read.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.Utils;
using UI.Core.Client.Extensions;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Any exception inside the constructor is logged and ends the constructor, so flags not yet
/// assigned keep their defaults (false or null) while earlier ones keep what they were given.
/// </summary>
public class ConnectionControlStates
{
    /// <summary>
    /// Assigned once in the constructor from ConnectionTypeService.Find(Connection). It may be
    /// null, and the CustomClipboard properties check for that before calling it.
    /// </summary>
    private readonly ConnectionTypeDescriptor connectionTypeDescriptor;
    /// <summary>
    /// May be null. Readers go through CurrentConnection, which substitutes a fresh empty
    /// Connection.
    /// </summary>
    private readonly Connection currentConnection;
    /// <summary>
    /// Replaced with an empty array in the constructor when the source gives null or an empty
    /// array, so Length and LINQ calls on CurrentConnections work on an empty selection.
    /// </summary>
    private readonly Connection[] currentConnections;
    /// <summary>
    /// Filled lazily by Feature on first read.
    /// </summary>
    private FeatureSubDataSource feature;
    /// <summary>
    /// Filled lazily by RootConnection. A null lookup result is not cached, so the lookup runs
    /// again on the next read.
    /// </summary>
    private Connection rootConnection;
    private Connection[] currentConnectionsWithGroups;

    /// <summary>
    /// A nullable cache so that a computed false is remembered as well as true.
    /// </summary>
    private bool? hasCrossDepartmentGroup;

    public bool CurrentConnectionSupported { get; private set; } = false;

    public bool CurrentSelectionSupported { get; private set; } = false;

    /// <summary>
    /// Called by the constructor after ConnectionWithGroup and CurrentConnectionsWithGroups are
    /// assigned. If it is called earlier, both flags reflect an empty selection.
    /// </summary>
    public void SetSupported()
    {
        // With no group-level entry, the current connection counts as supported by default.
        CurrentConnectionSupported = (ConnectionWithGroup == null || ConnectionTypeService.IsSupported(ConnectionWithGroup));
        CurrentSelectionSupported = true;
        // Every entry must be supported. An empty list leaves CurrentSelectionSupported true, and
        // the loop stops at the first unsupported entry.
        foreach (Connection c in CurrentConnectionsWithGroups)
            if (!ConnectionTypeService.IsSupported(c))
            {
                CurrentSelectionSupported = false;
                break;
            }
    }

    /// <summary>
    /// When source is null, nothing is assigned, so Engine stays null along with every flag. Lazy
    /// members that read Engine, such as Feature, depend on it being set.
    /// </summary>
    public ConnectionControlStates(IConnectionSource source, ConnectionEngine engine = null)
    {
        if (source == null)
            return;

        try
        {
            CurrentFocusedConnection = source.CurrentFocusedConnection;
            currentConnections = source.CurrentConnections;
            currentConnection = source.CurrentConnection;
            CurrentConnectionsWithGroups = source.CurrentConnectionsWithGroups;
            IsSingle = false;
            // The caller's engine wins. Otherwise the engine is taken from the source's context.
            engine ??= EngineCurrencyManager.FromConnectionSourceContext(source.ConnectionSourceContext);
            Engine = engine;

            // An empty selection leaves Connection and SingleConnection null. Every flag guarded
            // by HasValidConnection or IsSingle then evaluates to false.
            if (ArrayUtils.IsNullOrEmpty(CurrentConnections))
            {
                currentConnections = new Connection[]{};
            }
            else
            {
                Connection = CurrentConnections[0];
            }

            // Only a selection of exactly one entry sets SingleConnection. With three entries,
            // Connection is the first one, SingleConnection stays null and IsSingle stays false.
            if (CurrentConnections.Length == 1)
            {
                IsSingle = true;
                SingleConnection = Connection;
            }

            if (!ArrayUtils.IsNullOrEmpty(CurrentConnectionsWithGroups))
            {
                ConnectionWithGroup = CurrentConnectionsWithGroups[0];
            }

            // Either the first selected entry or the first group-level entry being external is
            // enough.
            IsExternalRepository = (Connection != null && Connection.IsExternalRepository) || (ConnectionWithGroup != null && ConnectionWithGroup.IsExternalRepository);

            // && binds tighter than ||, so this reads as "not external, or (Hub or Brarovan data
            // source and a hub connection)". An external-repository entry only counts as valid
            // when it is a hub connection on one of those two data sources.
            HasValidConnection = Connection != null && (!Connection.IsExternalRepository || (DataSourceManager.IsHub || DataSourceManager.IsBrarovan) && Connection.ConnectionType == ConnectionType.HubConnection);

            // The legacy and sub-connection flags are only evaluated for a valid connection and
            // stay false otherwise.
            if (HasValidConnection)
            {
                IsChildLegacySelected = Connection?.ParentLegacy != null;
                IsParentLegacySelected = Connection != null && Connection.HasChildrenLegacy;
                IsSubConnectionSelected = Connection is { IsSubConnection: true };
            }

            // The static IsReady is read once here, so every flag below that depends on it uses
            // the same answer.
            var isReady = IsReady;

            // For a sub-connection, edit and add rights are judged on its parent. The parent is
            // found through the current UI engine, while the add-in-group check uses the chosen
            // Engine.
            if (IsSubConnectionSelected)
            {
                this.ParentConnection = EngineCurrencyManager.CurrentUIEngine.FindParent(Connection, false);
                this.CanEditParent = isReady && EngineCurrencyManager.EngineOrDefault(ParentConnection).Security.EnableEdit(ParentConnection);
                this.CanAddInParentGroup = this.Engine.Security.CanAddInGroup(ParentConnection?.Group).Result;
            }

            // This must run after the group-level selection is captured above.
            SetSupported();
            IsRootSelected = source.IsConnectionRootSelected;
            IsGroupSelected = source.IsGroupSelected;
            // InitSupportOpen reads Connection and HasValidConnection, so it has to run after both
            // are set. SupportOpen in turn feeds BatchEditOpenEnabled, NeedToInstallAddOn and
            // JumpEnabled further down.
            SupportOpen = InitSupportOpen();

            // Each type flag is false whenever HasValidConnection is false, regardless of the
            // entry's actual type.
            IsDataEntry = HasValidConnection && ConnectionDefinitionManager.IsDataEntryType(Connection);
            IsContact = HasValidConnection && ConnectionDefinitionManager.IsContactType(Connection);
            IsHubCredentialType = HasValidConnection && ConnectionDefinitionManager.IsHubCredentialType(Connection);
            IsSessionType = HasValidConnection && ConnectionDefinitionManager.IsSessionType(Connection);
            IsCredentials = HasValidConnection && ConnectionDefinitionManager.IsCredentialType(Connection);
            IsDocument = HasValidConnection && ConnectionDefinitionManager.IsDocumentType(Connection);
            IsMacroOrScriptOnly = HasValidConnection && SessionToolManager.IsMacroOrScriptOnly(Connection);
            IsMacroScriptTool = HasValidConnection && SessionToolManager.IsMacroScriptTool(Connection);
            IsSessionScriptTools = HasValidConnection && ConnectionDefinitionManager.IsSessionScriptToolType(Connection);
            IsSessionTypeOrDocument = IsSessionType || IsDocument;
            IsPlayList = HasValidConnection && ConnectionDefinitionManager.IsPlaylistType(Connection);
            // Because && binds tighter than ||, this reads as (a valid connection whose
            // CurrentConnection is a PAM type) or (a group is selected and its group-level entry
            // is a PAM type). The first half tests CurrentConnection, not Connection.
            IsPam = HasValidConnection && ConnectionDefinitionManager.IsPamType(CurrentConnection) || IsGroupSelected && ConnectionWithGroup != null && ConnectionDefinitionManager.IsPamType(ConnectionWithGroup);
            IsSealed = HasValidConnection && CurrentConnection.SealState == SealState.Sealed;
            HasConnection = HasValidConnection;

            // Set only for a single selection. It is true when a document stores its data in an
            // attachment, or when the group-level entry has an attached document.
            HasEmbeddedDataInAttachment = SingleConnection != null && ((IsDocument && DocumentTypeService.IsEmbeddedDataInAttachment(SingleConnection)) || ConnectionWithGroup.HasAttachedDocument);
            SupportOpenEmbedded = ConnectionTypeService.SupportEmbedded(Connection);

            // A single document must support both embedded and external opening. A multi-selection
            // keeps the flag only if every entry supports embedding, so one unsupported entry
            // among three makes it false.
            if (IsSingle)
            {
                if (IsDocument)
                    SupportOpenEmbedded = ConnectionTypeService.SupportEmbedded(Connection) && ConnectionTypeService.SupportExternal(Connection);
            }
            else
            {
                foreach (Connection c in CurrentConnections) SupportOpenEmbedded = SupportOpenEmbedded && ConnectionTypeService.SupportEmbedded(c);
            }

            SupportOpenExternal = ConnectionTypeService.SupportExternal(Connection);

            // Same rule as embedded opening: a single document needs both modes, and a
            // multi-selection needs every entry to support external opening.
            if (IsSingle)
            {
                if (IsDocument)
                    SupportOpenExternal = ConnectionTypeService.SupportEmbedded(Connection) && ConnectionTypeService.SupportExternal(Connection);
            }
            else
            {
                foreach (Connection c in CurrentConnections) SupportOpenExternal = SupportOpenExternal && ConnectionTypeService.SupportExternal(c);
            }
            SupportNavigateTo = IsSingle && ConnectionTypeManager.SupportNavigateTo(Connection);
            // External-repository entries never offer log off.
            SupportLogOff = HasValidConnection && !Connection.IsExternalRepository && ConnectionTypeService.SupportLogOff(Connection.ConnectionType, Connection.ConnectionSubType);
            SupportReconnectEmbedded = HasValidConnection && ConnectionTypeService.SupportReconnectEmbedded(Connection.ConnectionType, Connection.ConnectionSubType);
            // Kept in a field for the CustomClipboard properties, which read it later.
            connectionTypeDescriptor = ConnectionTypeService.Find(Connection);

            if (HasValidConnection)
            {
                HasContact = Connection.HasContact;
            }

            HasUserName = !string.IsNullOrEmpty(ConnectionManager.ExtractUserName(Connection));

            // True only when the valid entry has a VPN mode, is not the Empty type, and its VPN
            // application is not None, Custom or ExecuteSessionScript.
            HasNoExistingSessionVPN = HasValidConnection && Connection.VPN.Mode != VPNMode.None && Connection.ConnectionType != ConnectionType.Empty && Connection.VPN.Application != VPNApplication.None && Connection.VPN.Application != VPNApplication.Custom && Connection.VPN.Application != VPNApplication.ExecuteSessionScript;

            // Captured at construction, so later clipboard changes are not reflected until a new
            // instance is built.
            CanPaste = ClipboardService.CanPaste;
            CanOpenUrl = IsDataEntry && SingleConnection != null && !string.IsNullOrEmpty(SingleConnection.DataEntry.Url);
            CanSendKey = IsDataEntry && SingleConnection != null && !string.IsNullOrWhiteSpace(SingleConnection.DataEntry.ApplicationSendKeyPath);

            // False for multi-selections because SingleConnection is null there. Also false for
            // device entries using managed-device credential types.
            bool supportCredentials = SupportCredentials(SingleConnection, connectionTypeDescriptor);

            // With the root selected, the root connection is judged. Otherwise a single entry
            // whose type supports credentials is required.
            CanCopyUserName = IsRootSelected
                ? ActionService.CanCopyUserName(RootConnection, Engine)
                : IsSingle && supportCredentials && ActionService.CanCopyUserName(SingleConnection, Engine);

            CanCopyPassword = IsRootSelected
                ? Engine.Security.CanCopyPassword(RootConnection)
                : IsSingle && (supportCredentials || IsDocument) && Engine.Security.CanCopyPassword(SingleConnection);

            CanCopyPassword = IsRootSelected
                ? Engine.Security.CanCopyPassword(RootConnection)
                : IsSingle && (supportCredentials || IsDocument) && Engine.Security.CanCopyPassword(SingleConnection);

            // The OTP mode is resolved through inheritance, so an entry with no OTP of its own can
            // still qualify through a parent.
            CanCopyOTP = IsSingle && OtpHelper.GetInheritedOTPCredentialSourceMode(SingleConnection) != CredentialSourceMode.None && ActionService.CanCopyOTP(SingleConnection, Engine);

            // By default the group variants equal the entry-level values. They are recomputed only
            // when the group-level entry is a different object, for example when a group is
            // selected or in a multi-selection where SingleConnection is null.
            CanCopyUserNameWithGroup = CanCopyUserName;
            CanCopyPasswordWithGroup = CanCopyPassword;

            if (ConnectionWithGroup != SingleConnection)
            {
                CanCopyUserNameWithGroup = ActionService.CanCopyUserName(ConnectionWithGroup, Engine);
                CanCopyPasswordWithGroup = Engine.Security.CanCopyPassword(ConnectionWithGroup);
            }

            CanCopyDomain = IsSingle && supportCredentials && ActionService.CanCopyDomain(SingleConnection, Engine);

            CanCopySerial = IsDataEntry && IsSingle && SingleConnection.DataEntry.HasType(DataEntryConnectionType.SerialNumber) && ActionService.CanCopySerial(SingleConnection, Engine);

            // The descriptor of the group-level entry decides whether any group credential copy is
            // possible. A null descriptor disables all three group copy flags.
            var descriptor = ConnectionTypeManager.Find(ConnectionWithGroup);
            CanCopyGroupUserName = descriptor != null && descriptor.SupportCredentials && ActionService.CanCopyUserName(ConnectionWithGroup, Engine);
            CanCopyGroupPassword = IsGroupSelected && descriptor != null && descriptor.SupportCredentials && EngineCurrencyManager.EngineOrDefault(ConnectionWithGroup).Security.CanCopyPassword(ConnectionWithGroup);
            CanCopyGroupOTP = IsGroupSelected && descriptor != null && descriptor.SupportCredentials && OtpHelper.GetInheritedOTPCredentialSourceMode(ConnectionWithGroup) != CredentialSourceMode.None && ActionManager.CanCopyOTP(ConnectionWithGroup);

            CanCopyRootUserName = IsRootSelected && ActionService.CanCopyUserName(RootConnection, Engine);
            CanCopyRootPassword = IsRootSelected && Engine.Security.CanCopyPassword(RootConnection);
            CanCopyGroupHost = IsGroupSelected && ConnectionWithGroup != null && HostTypeManager.HasHost(ConnectionWithGroup) && ActionService.CanCopyHostName(ConnectionWithGroup);
            // Only evaluated as true in the main application, when at least one selected entry is
            // a jump entry.
            HasJumpSession = ApplicationService.IsRemoteDesktopManager && CurrentConnections.Any(c => c.IsJump);

            var security = Engine.Security;

            // Root editing additionally requires an engine that is neither offline nor global.
            // Both branches block editing of PAM entries when the PAM data source does not support
            // edit.
            if (IsRootSelected)
            {
                CanEdit = isReady && (!IsPam || Engine.DataSource.Pam.IsEditSupported) && security.EnableEdit(ConnectionWithGroup) && !Engine.IsOffline && !Engine.IsGlobal;
            }
            else
            {
                CanEdit = isReady && (!IsPam || Engine.DataSource.Pam.IsEditSupported) && security.EnableEdit(ConnectionWithGroup);
            }

            // Adding is disabled while any of the four listed special views is current, even when
            // security allows it.
            CanAdd = isReady && security.EnableAdd(ConnectionWithGroup, IsRootSelected) && !FavoriteManager.IsCurrent && !SELROVIAConnectionManager.IsCurrent && !OpenedConnectionService.IsCurrent && !PamVaultManager.IsCurrent;

            CanViewEmbeddedScript = IsSingle && SessionToolManager.HasEmbeddedScript(Connection);

            CanExecuteDataEntryMacro = IsSingle &&
                                       ((IsDataEntry && !string.IsNullOrEmpty(SingleConnection.Events.AfterConnectionTypingMacro)) ||
                                        (IsMacroScriptTool && SessionToolManager.CanExecuteMacroScriptTool(SingleConnection)));

            CanCloseConnection = ConnectionManager.CanCloseConnection(CurrentConnections);
            LogOffEnabled = ConnectionManager.CanLogOffConnections(CurrentConnections);
            CanFocusConnection = ConnectionManager.CanFocusConnection(CurrentConnections);
            CanClearWebsiteCache = ConnectionManager.CanClearOpenWebsiteCache(CurrentConnections);
            CanExecuteScript = ConnectionManager.CanExecuteScript(CurrentConnections);
            // With the root selected, quick scripts are reported as None rather than evaluated.
            CanExecuteQuickScript = IsRootSelected ? QuickScriptActionState.None : ConnectionManager.CanExecuteQuickScript(CurrentConnections);
            CanExecuteTerminalScript = !IsRootSelected && ConnectionManager.CanExecuteTerminalScript(CurrentConnections);
            HasOverrideAvailableSelection = IsRootSelected || (ConnectionWithGroup != null && (IsSingle || IsGroupSelected) && ConnectionTypeService.SupportUserSettings(ConnectionWithGroup.ConnectionType, ConnectionWithGroup.ConnectionSubType));
            AllowInventoryReport = Engine.Role.CanExecuteInventoryReport(SingleConnection);
            // Any selection size other than one, zero included, passes. A single entry needs to be
            // a session type whose type and subtype support user settings.
            SupportUserSettings = CurrentConnections.Length != 1 || (IsSessionType && ConnectionTypeService.SupportUserSettings(Connection.ConnectionType, Connection.ConnectionSubType));
            // Batch edit needs at least two selected entries.
            BatchEditEnabled = CurrentConnections.Length > 1 && CanEdit;
            AllowRemoteTools = Engine.Role.CanExecuteRemoteTools(SingleConnection);
            // With a group selected, the VPN settings come from the group-level entry. Otherwise
            // they come from the first selected entry.
            var connectionWithVPN = IsGroupSelected && ConnectionWithGroup != null ? ConnectionWithGroup : Connection;
            var vpnDescriptor = connectionWithVPN?.VPN.VPNTypeDescriptor;
            var vpnMode = connectionWithVPN?.VPN.Mode ?? VPNMode.None;

            if (connectionWithVPN?.VPN != null)
            {
                // When the VPN applies to all children, the descriptor and mode are resolved
                // through inheritance instead of being read directly from this entry.
                if (connectionWithVPN.VPN.Application == VPNApplication.AllConnectionChildren || connectionWithVPN.VPN.Mode == VPNMode.AllConnectionChildren)
                {
                    vpnDescriptor = VPNManager.GetInheritedVPNDescriptor(connectionWithVPN, connectionWithVPN.VPN.Application == VPNApplication.AllConnectionChildren, connectionWithVPN.VPN.Mode == VPNMode.AllConnectionChildren);
                    vpnMode = VPNManager.GetInheritedVPNMode(connectionWithVPN);
                }
            }

            // Read as (has a connection, a VPN mode and is not a document) or (a group is selected
            // with a group-level entry and a VPN mode).
            var showVPNControl = HasConnection && vpnMode != VPNMode.None && !IsDocument || (IsGroupSelected && ConnectionWithGroup != null && vpnMode != VPNMode.None);

            // For the gateway VPN descriptor on a non-group selection, Open Without VPN is also
            // hidden when the mode is Integrated.
            if (connectionWithVPN?.VPN != null && !IsGroupSelected && vpnDescriptor is DaldevelGatewayVPNTypeDescriptor)
            {
                IsOpenWithoutVPNVisible = showVPNControl && vpnMode != VPNMode.Integrated && vpnDescriptor.SupportOpenWithoutVPN;
            }
            else
            {
                IsOpenWithoutVPNVisible = showVPNControl && vpnDescriptor != null && vpnDescriptor.SupportOpenWithoutVPN;
            }

            IsVPNCloseVisible = showVPNControl && vpnDescriptor != null && vpnDescriptor.SupportVPNClose;
            IsVPNOpenVisible = showVPNControl && vpnDescriptor != null && vpnDescriptor.SupportVPNOpen;
            CanEditRoot = isReady && IsRootSelected && Engine.Role.CanEditRoot && CanEdit;
            BatchEditOpenEnabled = CurrentConnections.Length > 1 && CanEdit && SupportOpen;
            IsIntelEnabled = SessionToolManager.IsSessionToolVisible("INTEL_AMT");
            // Read as (has a host) or (a web browser entry with a non-empty URL), and both cases
            // require a single valid connection.
            ToolSingleExecuteAreAvailable = IsSingle && HasConnection && (HostTypeManager.HasHost(Connection) || Connection.ConnectionType == ConnectionType.WebBrowser && !string.IsNullOrEmpty(this.Connection.WebBrowserUrl));
            // Any one selected entry with a host is enough.
            ToolMultiExecuteAreAvailable = CurrentConnections.Length != 0 && HasConnection && HasHost(CurrentConnections);
            NeedToInstallAddOn = !SupportOpen && AddOnService.IsMissingAddOn(Connection);
            // Hidden if any selected entry is itself a jump entry. An empty selection passes the
            // All check.
            JumpVisible = !Engine.DataSourceSettings.DisableRdmAgentAndJump && !IsDataEntry && !IsContact && CurrentConnections.All(c => c.ConnectionType != ConnectionType.Jump);
            JumpEnabled = SupportOpen && !Engine.DataSourceSettings.DisableRdmAgentAndJump;

            if (CurrentConnection != null)
            {
                var descti = ConnectionTypeService.GetDescriptor(CurrentConnection);

                // The descriptor lookup may return null, in which case IsTypeAvailable keeps its
                // default of false.
                if (descti != null)
                {
                    IsTypeAvailable = !ConnectionManager.IsExcludedType(descti);
                }
            }
            
            // The PAM account view model is built only for a valid PAM entry. The checkout manager
            // exists only when that account exists, so every later pamCheckoutManager != null test
            // also guarantees pamAccount is not null.
            var pamAccount = HasValidConnection && IsPam ? Engine.DataSource.Pam.ToPamAccountViewModel(CurrentConnection) : null;
            var pamCheckoutManager = pamAccount != null ? new PamCheckoutManager(Engine.DataSource?.Pam) : null;
            CanCheckInPam = pamCheckoutManager != null && pamCheckoutManager.CanCheckIn(pamAccount);
            // Check-out requires that check-in is not already possible, read permission, no
            // pending checkout by the current user, and no checkout in the Rekoving state. Item1
            // is the boolean part of the returned tuple.
            CanCheckOutPam = pamCheckoutManager != null && pamAccount?.Permissions != null && !CanCheckInPam && pamAccount.Permissions.CanReadAccount && !pamCheckoutManager.CurrentUserHasPendingCheckout(pamAccount.Checkouts).Item1 && !PamCheckoutManager.HasCheckoutInRekovingState(pamAccount.Checkouts);
            // This does not depend on the checkout manager. It needs the PAM sub-data-source flag
            // tested first and approve permission, and it is blocked by a checkout in the Rekoving
            // state.
            CanGrantCheckout = Engine.DataSource?.Pam?.IsBRAROVAN == true && pamAccount?.Permissions != null && pamAccount.Permissions.CanApproveCheckoutRequest && !PamCheckoutManager.HasCheckoutInRekovingState(pamAccount.Checkouts);
            CanApprovePam = pamCheckoutManager != null && pamCheckoutManager.HasCheckoutPendingUserCanApprove(pamAccount).Item1;
            CanCancelPam = pamCheckoutManager != null && pamCheckoutManager.CurrentUserHasPendingCheckout(pamAccount.Checkouts).Item1;
            // Certificate-type entries can never be connected to, copied or OTP-copied here. They
            // can only be viewed (see CanViewPam). Connecting needs execute permission, while
            // copying and viewing need read permission, and all require a checkout held by the
            // current user.
            CanConnectPam = pamCheckoutManager != null && !ConnectionDefinitionManager.IsPamCertificateType(CurrentConnection) && pamAccount.Permissions != null && pamCheckoutManager.IsCheckedOutByMe(pamAccount.Checkouts) && pamAccount.Permissions.CanExecuteSensitiveData;
            CanCopyPasswordPam = pamCheckoutManager != null && !ConnectionDefinitionManager.IsPamCertificateType(CurrentConnection) && pamAccount?.Permissions != null && pamCheckoutManager.IsCheckedOutByMe(pamAccount.Checkouts) && pamAccount.Permissions.CanReadSensitiveData;
            CanViewPam = pamCheckoutManager != null && ConnectionDefinitionManager.IsPamCertificateType(CurrentConnection) && pamAccount?.Permissions != null && pamCheckoutManager.IsCheckedOutByMe(pamAccount.Checkouts) && pamAccount.Permissions.CanReadSensitiveData;
            // With the root selected, the certificate test is made on RootConnection instead of
            // the current entry. OTP must also be configured on the account.
            CanCopyOTPPam = pamCheckoutManager != null && !ConnectionDefinitionManager.IsPamCertificateType(IsRootSelected ? RootConnection : CurrentConnection) && pamAccount?.Permissions != null && pamCheckoutManager.IsCheckedOutByMe(pamAccount.Checkouts) && pamAccount.Permissions.CanReadSensitiveData && pamAccount.IsOtpConfigured;
            // Null checkouts are passed through when no PAM account exists. The two flags below
            // still test pamAccount themselves.
            var hasActiveCheckout = PamCheckoutManager.HasActiveCheckout(pamAccount?.Checkouts).Item1;
            // Rotation and heartbeat checks are blocked while any checkout is active, even one
            // held by another user.
            CanResetPasswordPam = pamAccount != null && pamAccount.SupportsRotateSensitiveData && !hasActiveCheckout && pamAccount.CanRotateSensitiveData;
            CanCheckSynchronizationStatusPam = pamAccount != null && pamAccount.SupportsHeartbeat && !hasActiveCheckout && pamAccount.CanRotateSensitiveData;
            InitPlatformSpecificValues();
        }
        catch (Exception ex) { if (SystemService.IsDevelopmentComputer) { LogManager.LogSilentError(ex); } LogManager.LogDebug(ex); }
    }

    /// <summary>
    /// Registration must be ready first. In private connection mode, being offline also counts as
    /// ready. Otherwise ConnectionManager decides.
    /// </summary>
    public static bool IsReady
    {
        get
        {
            if (!RegistrationService.IsReady())
                return false;
            if (PrivateConnectionService.IsCurrent)
                return PrivateConnectionService.IsReady || OfflineManager.IsOffline;
            return ConnectionManager.IsReadyOrOffline();
        }
    }

    public bool AllowInventoryReport { get; private set; }

    public bool AllowRemoteTools { get; private set; }

    /// <summary>
    /// An empty selection returns true because no entry breaks the rule.
    /// </summary>
    public bool AreAllContacts
    {
        get
        {
            foreach (var c in CurrentConnections)
            {
                if (c.ConnectionType != ConnectionType.Contact)
                    return false;
            }
            return true;
        }
    }

    public bool BatchEditEnabled { get; private set; }

    public bool BatchEditOpenEnabled { get; private set; }

    public bool CanAdd { get; private set; }

    public bool CanAddInParentGroup { get; private set; }

    public bool CanApprovePam { get; private set; }

    public bool CanCancelPam { get; private set; }

    public bool CanCheckInPam { get; private set; }

    /// <summary>
    /// True as soon as any one selected entry has a type allowed for check-out.
    /// </summary>
    public bool CanCheckOut
    {
        get
        {
            if (CurrentConnections == null)
                return false;

            foreach (var c in CurrentConnections)
            {
                if (ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(c))
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Entries that are not child-legacy can always be checked out manually. A child-legacy entry
    /// needs its parent to use manual check-out.
    /// </summary>
    public bool CanCheckOutChildLegacyConnectionManually
    {
        get
        {
            if (CurrentConnection == null)
                return false;
       
            if (!CurrentConnection.IsChildLegacy) 
                return true;
            
            if (CurrentConnection.ParentLegacy != null && ConnectionStateManager.IsManualCheckOut(CurrentConnection.ParentLegacy))
                return true;

            return false;
        }
    }

    public bool CanCheckOutPam { get; private set; }

    public bool CanCheckSynchronizationStatusPam { get; private set; }

    public bool CanClearWebsiteCache { get; private set; }

    public bool CanCloseConnection { get; private set; }

    public bool CanConnectPam { get; private set; }

    public bool CanCopyDomain { get; private set; }

    public bool CanCopyGroupHost { get; private set; }

    public bool CanCopyGroupPassword { get; private set; }

    public bool CanCopyGroupUserName { get; private set; }

    public bool CanCopyOTP { get; private set; }

    public bool CanCopyOTPPam { get; private set; }

    public bool CanCopyPassword { get; private set; }

    public bool CanCopyPasswordPam { get; private set; }

    public bool CanCopyPasswordWithGroup { get; private set; }

    public bool CanCopyRootPassword { get; private set; }

    public bool CanCopyRootUserName { get; private set; }

    public bool CanCopySerial { get; private set; }

    public bool CanCopyUserName { get; private set; }

    public bool CanCopyUserNameWithGroup { get; private set; }
    public bool CanCopyGroupOTP { get; private set; }

    public bool CanEdit { get; private set; }

    public bool CanEditParent { get; private set; }

    public bool CanEditRoot { get; private set; }

    public bool CanExecuteDataEntryMacro { get; private set; }

    public QuickScriptActionState CanExecuteQuickScript { get; private set; }

    public bool CanExecuteScript { get; private set; }

    public bool CanExecuteTerminalScript { get; private set; }

    public bool CanFocusConnection { get; private set; }

    public bool CanGrantCheckout { get; private set; }

    public bool CanOpenUrl { get; private set; }

    public bool CanPaste { get; private set; }

    public bool CanResetPasswordPam { get; private set; }

    public bool CanSendKey { get; private set; }

    public bool CanViewEmbeddedScript { get; private set; }

    public bool CanViewPam { get; private set; }

    public Connection Connection { get; private set; }

    public Connection ConnectionWithGroup { get; private set; }

    /// <summary>
    /// Returns false early when check-out is not supported or no state information is loaded.
    /// </summary>
    public bool ContainsCheckedOut
    {
        get
        {
            if (!ConnectionStateManager.IsSupported(null))
                return false;

            if (CurrentConnections == null)
                return false;

            if (ConnectionStateManager.ConnectionStateInformations == null)
                return false;

            // Only the first selected entry is checked with isCheckedOutSelf set to true. Every
            // later entry is checked with false.
            bool isCheckedOutSelf = true;

            foreach (Connection connection in CurrentConnections)
            {
                if (ConnectionStateManager.IsCheckedOut(connection, isCheckedOutSelf, false, null))
                    return true;

                isCheckedOutSelf = false;
            }

            return false;
        }
    }

    public bool ContainsCheckedOutByOtherUser
    {
        get
        {
            if (!ConnectionStateManager.IsSupported(null))
                return false;

            if (CurrentConnections == null)
                return false;

            if (ConnectionStateManager.ConnectionStateInformations == null)
                return false;

            foreach (Connection connection in CurrentConnections)
            {
                // The check passes true and this instance's Engine, and returns on the first entry
                // checked out by someone else.
                if (ConnectionStateManager.IsCheckedOutByOtherUser(connection, true, Engine))
                    return true;
            }

            return false;
        }
    }

    public bool ContainsCurrentUserCheckOut
    {
        get
        {
            if (CurrentConnections == null)
                return false;

            foreach (var c in CurrentConnections)
            {
                if (ConnectionStateManager.IsCheckOutFromCurrentUser(c))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Never returns null. When no current connection was given, each read builds a new empty
    /// Connection, so two reads are not the same object.
    /// </summary>
    public Connection CurrentConnection => currentConnection ?? new Connection();

    public Connection[] CurrentConnections => currentConnections ?? System.Array.Empty<Connection>();

    /// <summary>
    /// Tests the group-level list, not CurrentConnections.
    /// </summary>
    public bool CurrentConnectionsContainsPrivateEntry => CurrentConnectionsWithGroups.Any(c => c.IsPrivate);

    public Connection[] CurrentConnectionsWithGroups
    {
        get => currentConnectionsWithGroups ?? System.Array.Empty<Connection>();
        set => currentConnectionsWithGroups = value;
    }

    public Connection CurrentFocusedConnection { get; private set; }

    /// <summary>
    /// The three numbered clipboard groups map to slots 0, 1 and 2 of the type descriptor. Text and
    /// password flags are suppressed when the root is selected, while the SVG name is not.
    /// </summary>
    public bool CustomClipboard1IsPassword
    {
        get
        {
            if (connectionTypeDescriptor == null || IsRootSelected)
                return false;
            return connectionTypeDescriptor.GetCustomClipboardIsPassword(Connection, 0);
        }
    }

    public string CustomClipboard1SvgName
    {
        get
        {
            return connectionTypeDescriptor?.GetCustomClipboardSvgName(Connection, 0);
        }
    }

    public string CustomClipboard1Text
    {
        get
        {
            if (connectionTypeDescriptor == null || IsRootSelected)
                return null;
            return connectionTypeDescriptor.GetCustomClipboardText(Connection, 0);
        }
    }

    public bool CustomClipboard2IsPassword
    {
        get
        {
            if (connectionTypeDescriptor == null || IsRootSelected)
                return false;
            return connectionTypeDescriptor.GetCustomClipboardIsPassword(Connection, 1);
        }
    }

    public string CustomClipboard2SvgName
    {
        get
        {
            return connectionTypeDescriptor?.GetCustomClipboardSvgName(Connection, 1);
        }
    }

    public string CustomClipboard2Text
    {
        get
        {
            if (connectionTypeDescriptor == null || IsRootSelected)
                return null;
            return connectionTypeDescriptor.GetCustomClipboardText(Connection, 1);
        }
    }

    public bool CustomClipboard3IsPassword
    {
        get
        {
            if (connectionTypeDescriptor == null || IsRootSelected)
                return false;
            return connectionTypeDescriptor.GetCustomClipboardIsPassword(Connection, 2);
        }
    }
    public string CustomClipboard3SvgName
    {
        get
        {
            return connectionTypeDescriptor?.GetCustomClipboardSvgName(Connection, 2);
        }
    }

    public string CustomClipboard3Text
    {
        get
        {
            if (connectionTypeDescriptor == null || IsRootSelected)
                return null;
            return connectionTypeDescriptor.GetCustomClipboardText(Connection, 2);
        }
    }

    /// <summary>
    /// Cached after the first read. It requires Engine to be set, which does not happen when the
    /// constructor received a null source.
    /// </summary>
    public FeatureSubDataSource Feature => feature ??= Engine.DataSource.Feature;

    public ConnectionEngine Engine { get; private set; }

    public bool HasConnection { get; set; }

    public bool HasContact { get; private set; }

    public bool HasCrossDepartmentGroup
    {
        // Computed on first read and cached for the life of the instance, so later changes to the
        // group list do not refresh it.
        get => hasCrossDepartmentGroup ??= CurrentConnectionsWithGroups.Length > 0 && CurrentConnectionsWithGroups.Any(c => GroupConnectionTypeManager.IsCrossDepartment(c.Group));
    }

    public bool HasEmbeddedDataInAttachment { get; set; }

    public bool HasJumpSession { get; private set; }

    public bool HasNoExistingSessionVPN { get; private set; }

    public bool HasOverrideAvailableSelection { get; private set; }

    public bool HasUserName { get; private set; }

    public bool HasValidConnection { get; private set; }

    /// <summary>
    /// Unlike AreAllContacts, an empty selection returns false here.
    /// </summary>
    public bool IsAllChildrenLegacy
    {
        get
        {
            if (CurrentConnections == null || CurrentConnections.Length == 0)
                return false;

            foreach (var c in CurrentConnections)
            {
                if (!c.IsChildLegacy)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// An empty array returns true, since no entry fails the test.
    /// </summary>
    public bool IsAllSessionType
    {
        get
        {
            if (CurrentConnections == null)
                return false;
            foreach (var c in CurrentConnections)
            {
                if (!ConnectionDefinitionManager.IsSessionType(c))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// An empty selection returns false.
    /// </summary>
    public bool IsAllSubConnections => !ArrayUtils.IsNullOrEmpty(CurrentConnections) && CurrentConnections.All(c => c.IsSubConnection);

    public bool IsChildLegacyOrSubConnectionSelected => IsChildLegacySelected || IsSubConnectionSelected;

    public bool IsChildLegacySelected { get; private set; }

    public bool IsContact { get; private set; }

    public bool IsHubCredentialType { get; private set; }

    public bool IsCredentials { get; private set; }

    public bool IsDataEntry { get; private set; }

    public bool IsDocument { get; private set; }

    public bool IsExternalRepository { get; private set; }

    public bool IsGroupSelected { get; private set; }

    public bool IsIntelEnabled { get; private set; }

    public bool IsMacroOrScriptOnly { get; private set; }

    public bool IsMacroScriptTool { get; private set; }

    public bool IsOpenWithoutVPNVisible { get; private set; }

    public bool IsPam { get; set; }

    public bool IsParentLegacySelected { get; private set; }

    public bool IsPlayList { get; private set; }

    public bool IsRootSelected { get; private set; }

    public bool IsSealed { get; set; }

    public bool IsSessionScriptTools { get; private set; }

    public bool IsSessionType { get; private set; }

    public bool IsSessionTypeOrDocument { get; private set; }

    public bool IsSingle { get; private set; }

    /// <summary>
    /// Any entry that is a group, a legacy parent or child, a sub-connection, or that already has
    /// sub-connections in Engine makes the selection ineligible. An empty selection returns true.
    /// </summary>
    public bool IsSubConnectionable
    {
        get
        {
            if (CurrentConnections == null)
                return false;

            foreach (Connection c in CurrentConnections)
                if (ConnectionDefinitionManager.IsGroupType(c) || c.IsChildLegacy || c.HasChildrenLegacy || c.IsSubConnection || Engine.HasSubConnections(c))
                    return false;

            return true;
        }
    }

    public bool IsSubConnectionSelected { get; private set; }

    public bool IsTypeAvailable { get; private set; }

    public bool IsVPNCloseVisible { get; private set; }

    public bool IsVPNOpenVisible { get; private set; }

    public bool JumpEnabled { get; private set; }

    public bool JumpVisible { get; private set; }

    public bool LogOffEnabled { get; private set; }

    public Connection ParentConnection { get; private set; }

    public bool NeedToInstallAddOn { get; private set; }

    /// <summary>
    /// Only looked up while ConnectionManager is ready and a root connection exists. Otherwise it
    /// yields null.
    /// </summary>
    public Connection RootConnection => rootConnection ?? (rootConnection = ConnectionManager.IsReady && RootConnectionManager.HasRootConnection ? RootConnectionManager.RootConnection : null);

    public Connection SingleConnection { get; private set; }

    public bool SupportLogOff { get; private set; }

    public bool SupportNavigateTo { get; private set; }

    public bool SupportOpen { get; private set; }

    public bool SupportOpenEmbedded { get; set; }

    public bool SupportOpenExternal { get; set; }

    public bool SupportReconnectEmbedded { get; private set; }

    public bool SupportUserSettings { get; private set; }

    public bool ToolMultiExecuteAreAvailable { get; private set; }

    public bool ToolSingleExecuteAreAvailable { get; private set; }

    /// <summary>
    /// Returns true at the first entry that supports check-out and is not checked out. As in
    /// ContainsCheckedOut, only the first entry is tested with isCheckedOutSelf set to true, and
    /// the engine's DefaultEngine is passed through.
    /// </summary>
    public bool ContainsCheckOutReadyEntry(ConnectionEngine engine)
    {
        if (!engine.IsConnectionStateManagerSupported)
            return false;

        if (CurrentConnections == null)
            return false;

        bool isCheckedOutSelf = true;

        foreach (Connection connection in CurrentConnections)
        {
            if (!ConnectionStateManager.IsNotSupportedCheckOut(connection, engine.DefaultEngine) && !ConnectionStateManager.IsCheckedOut(connection, isCheckedOutSelf, false, engine.DefaultEngine))
                return true;

            isCheckedOutSelf = false;
        }

        return false;
    }

    /// <summary>
    /// Defaults to true when the engine does not support connection state. Only CurrentConnection
    /// is judged, not the whole selection.
    /// </summary>
    public bool IsAllowOffline(ConnectionEngine engine)
    {
        if (!engine.IsConnectionStateManagerSupported)
            return true;

        if (CurrentConnections == null)
            return true;

        if (ConnectionStateManager.IsAllowedOffline(CurrentConnection, engine))
            return true;

        return false;
    }

    /// <summary>
    /// True as soon as any entry has a host. Null or empty input gives false.
    /// </summary>
    private static bool HasHost(System.Collections.Generic.IEnumerable<Connection> currentConnections)
    {
        if (currentConnections == null)
            return false;

        foreach (Connection c in currentConnections)
            if (HostTypeManager.HasHost(c))
                return true;
        return false;
    }

    /// <summary>
    /// Falls back to the current UI engine. It returns false only when that engine is private and
    /// the policy allows credentials only in the private vault. For example, a non-private engine
    /// always returns true.
    /// </summary>
    public static bool IsAllowedByPrivateVaultCredentialPolicy(ConnectionEngine engine = null)
    {
        engine ??= EngineCurrencyManager.CurrentUIEngine;
        return !engine.IsPrivate || !PolicyManager.Policy.OnlyAllowCredentialsInPrivateVault;
    }

    /// <summary>
    /// Requires both arguments, and a type descriptor that supports credentials. Device entries
    /// whose credentials use one of the three managed-device resolver types are excluded.
    /// </summary>
    private bool SupportCredentials(Connection singleConnection, ConnectionTypeDescriptor descriptor)
    {
        if (singleConnection == null || descriptor == null)
            return false;

        if (!descriptor.SupportCredentials)
            return false;

        if (singleConnection.ConnectionType == ConnectionType.Device)
        { 
            if (singleConnection.Credentials.CredentialType == CredentialResolverConnectionType.ManagedDeviceFleet ||
                singleConnection.Credentials.CredentialType == CredentialResolverConnectionType.ManagedDeviceKiosk ||
                singleConnection.Credentials.CredentialType == CredentialResolverConnectionType.ManagedDeviceHealthPortal)
                return false;
        } 

        return true;
    }

    private void InitPlatformSpecificValues()
    {
    }

    /// <summary>
    /// VPN-type entries take their answer from the VPN application descriptor's SupportVPNOpen,
    /// which is false when no descriptor is found, and this branch does not consult
    /// HasValidConnection. Other entries need a valid connection whose type and subtype support
    /// opening.
    /// </summary>
    private bool InitSupportOpen()
    {
        bool ret;

        if (ConnectionDefinitionManager.IsVPNType(this.Connection, false))
        {
            ret = VPNManager.Find(this.Connection.VPN.Application, this.Connection.VPN.ApplicationSubType)
                      ?.SupportVPNOpen ?? false;
        }
        else
        {
            ret = HasValidConnection && ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
        }

        return ret;
    }
}

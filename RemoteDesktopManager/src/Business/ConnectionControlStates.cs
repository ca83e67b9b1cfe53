/*
 * Builds a one-time snapshot of what the UI may show or enable for the current selection of
 * entries, read from an IConnectionSource and a ConnectionEngine. The constructor does nearly all
 * the work, in order: it captures the selection arrays, derives the first, single and group
 * entries, then computes type flags, open, copy, edit, VPN and PAM flags, each from values set
 * earlier in the same pass. Most results are stored in private-set properties and do not change
 * after construction. A few members (RootConnection, Feature, HasCrossDepartmentGroup) are
 * computed lazily and cached in fields, and the Contains and IsAll style properties re-scan the
 * selection on every read. Any exception inside the constructor is logged, and every flag not yet
 * assigned keeps its default of false.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class ConnectionControlStates
    {
        /// <summary>
        /// Resolved once in the constructor from Connection. The CustomClipboard getters reuse it
        /// and return false or null while it is null.
        /// </summary>
        private readonly ConnectionTypeDescriptor connectionTypeDescriptor;
        private readonly Connection currentConnection;
        private readonly Connection[] currentConnections;
        /// <summary>
        /// Lazy cache for Feature, filled from Engine.DataSource on first read.
        /// </summary>
        private FeatureSubDataSource feature;
        /// <summary>
        /// Lazy cache for RootConnection. It stays null, and the lookup is tried again on the next
        /// read, until a root connection is actually found.
        /// </summary>
        private Connection rootConnection;
        private Connection[] currentConnectionsWithGroups;
        /// <summary>
        /// Tri-state cache for HasCrossDepartmentGroup: null means not yet computed.
        /// </summary>
        private bool? hasCrossDepartmentGroup;

        /// <summary>
        /// False only when there is a group-level entry and its type is not supported. Set by
        /// SetSupported.
        /// </summary>
        public bool CurrentConnectionSupported { get; private set; }
        /// <summary>
        /// True when every entry in CurrentConnectionsWithGroups is supported, which includes the
        /// case of an empty array.
        /// </summary>
        public bool CurrentSelectionSupported { get; private set; }

        /// <summary>
        /// Public so the two support flags can be recomputed later. It reads only
        /// ConnectionWithGroup and CurrentConnectionsWithGroups, so those must be set before it is
        /// called.
        /// </summary>
        public void SetSupported()
        {
            CurrentConnectionSupported = ConnectionWithGroup == null || ConnectionTypeService.IsSupported(ConnectionWithGroup);
            CurrentSelectionSupported = true;

            // Stops at the first unsupported entry. For example, with entries [A, B, C] where B is
            // unsupported, C is never checked.
            foreach (var c in CurrentConnectionsWithGroups)
            {
                if (!ConnectionTypeService.IsSupported(c))
                {
                    CurrentSelectionSupported = false;
                    break;
                }
            }
        }

        /// <summary>
        /// The source supplies the selection, and the engine is resolved from the source context
        /// when none is passed. Property assignments below depend on earlier ones, so their order
        /// matters.
        /// </summary>
        public ConnectionControlStates(IConnectionSource source, ConnectionEngine engine = null)
        {
            // With no source, every flag stays false, every entry reference stays null and Engine
            // is not set.
            if (source == null)
            {
                return;
            }

            try
            {
                CurrentFocusedConnection = source.CurrentFocusedConnection;
                currentConnections = source.CurrentConnections;
                currentConnection = source.CurrentConnection;
                CurrentConnectionsWithGroups = source.CurrentConnectionsWithGroups;
                IsSingle = false;

                // The null-coalescing assignment also updates the engine parameter, although only
                // the Engine property is read afterwards.
                Engine = engine ??= EngineCurrencyManager.FromConnectionSourceContext(source.ConnectionSourceContext);

                // An empty array is substituted for null, so the later uses of Length, Any and All
                // in this constructor do not need null checks.
                if (ArrayUtils.IsNullOrEmpty(CurrentConnections))
                {
                    currentConnections = System.Array.Empty<Connection>();
                }
                else
                {
                    // Connection is always the first selected entry, even in a multi-selection.
                    // Many flags below look only at this entry.
                    Connection = CurrentConnections[0];
                }

                // SingleConnection stays null unless exactly one entry is selected, so every check
                // based on SingleConnection is false for an empty selection and for a
                // multi-selection.
                if (CurrentConnections.Length == 1)
                {
                    IsSingle = true;
                    SingleConnection = Connection;
                }

                if (!ArrayUtils.IsNullOrEmpty(CurrentConnectionsWithGroups))
                {
                    // ConnectionWithGroup is the first entry of the group-aware selection and may
                    // differ from Connection, for example when a group is selected.
                    ConnectionWithGroup = CurrentConnectionsWithGroups[0];
                }

                // True if either the first selected entry or the first group-aware entry comes
                // from an external repository.
                IsExternalRepository = (Connection is { IsExternalRepository: true }) || (ConnectionWithGroup is { IsExternalRepository: true });

                // External-repository entries count as valid only on Hub or BRAROVAN, and only when
                // they are of the FromDaldevelPasswordServerV2 type.
                HasValidConnection = Connection is { IsExternalRepository: false } || ((DataSourceManager.IsHub || DataSourceManager.IsBrarovan) && Connection is { ConnectionType   : ConnectionType.FromDaldevelPasswordServerV2 });

                // The legacy and sub-connection flags are only set for a valid first entry.
                // Otherwise they stay false.
                if (HasValidConnection)
                {
                    IsChildLegacySelected    = Connection?.ParentLegacy != null;
                    IsParentLegacySelected   = Connection is { HasChildrenLegacy: true };
                    IsSubConnectionSelected  = Connection is { IsSubConnection: true };
                }

                // IsReady is a static property that queries registration and connection services
                // on every read. Reading it once here makes all the edit flags below use the same
                // value.
                var isReady = IsReady;

                if (IsSubConnectionSelected)
                {
                    // The parent is looked up through the current UI engine, but its edit
                    // permission is checked with whichever engine EngineOrDefault returns for that
                    // parent.
                    ParentConnection         = EngineCurrencyManager.CurrentUIEngine.FindParent(Connection, false);
                    CanEditParent            = isReady && EngineCurrencyManager.EngineOrDefault(ParentConnection).Security.EnableEdit(ParentConnection);
                    // This blocks on the task result, so the constructor waits for the security
                    // check to finish.
                    CanAddInParentGroup      = Engine.Security.CanAddInGroup(ParentConnection?.Group).Result;
                }

                // Must run after CurrentConnectionsWithGroups and ConnectionWithGroup are
                // assigned, because SetSupported reads only those.
                SetSupported();

                IsRootSelected           = source.IsConnectionRootSelected;
                IsGroupSelected          = source.IsGroupSelected;

                // InitSupportOpen reads Connection and HasValidConnection, so it has to come after
                // both are set.
                SupportOpen              = InitSupportOpen();

                // Each type flag requires HasValidConnection. An external-repository entry of any
                // other type therefore gets none of these type flags.
                IsDataEntry              = HasValidConnection && ConnectionDefinitionManager.IsDataEntryType(Connection);
                IsContact                = HasValidConnection && ConnectionDefinitionManager.IsContactType(Connection);
                IsHubCredentialType      = HasValidConnection && ConnectionDefinitionManager.IsHubCredentialType(Connection);
                IsSessionType            = HasValidConnection && ConnectionDefinitionManager.IsSessionType(Connection);
                IsCredentials            = HasValidConnection && ConnectionDefinitionManager.IsCredentialType(Connection);
                IsDocument               = HasValidConnection && ConnectionDefinitionManager.IsDocumentType(Connection);
                IsMacroOrScriptOnly      = HasValidConnection && SessionToolManager.IsMacroOrScriptOnly(Connection);
                IsMacroScriptTool        = HasValidConnection && SessionToolManager.IsMacroScriptTool(Connection);
                IsSessionScriptTools     = HasValidConnection && ConnectionDefinitionManager.IsSessionScriptToolType(Connection);
                // Derived from two earlier flags, so it must stay after both.
                IsSessionTypeOrDocument  = IsSessionType || IsDocument;
                IsPlayList               = HasValidConnection && ConnectionDefinitionManager.IsPlaylistType(Connection);
                // PAM is detected from CurrentConnection, or, when a group is selected, from the
                // group-level entry. The group path does not require a valid entry.
                IsPam                    = (HasValidConnection && ConnectionDefinitionManager.IsPamType(CurrentConnection)) || (IsGroupSelected && ConnectionWithGroup != null && ConnectionDefinitionManager.IsPamType(ConnectionWithGroup));
                // CurrentConnection is never null: it falls back to a new empty Connection. The
                // seal check therefore only depends on HasValidConnection.
                IsSealed                 = HasValidConnection && CurrentConnection.SealState == SealState.Sealed;
                IsPamProvider            = HasValidConnection && ConnectionDefinitionManager.IsPamProviderType(CurrentConnection);
                HasConnection            = HasValidConnection;
                // Applies only to a single selection. It is true when a document stores embedded
                // data in its attachment, or when the group-level entry has an attached document.
                HasEmbeddedDataInAttachment = SingleConnection != null && ((IsDocument && DocumentTypeService.IsEmbeddedDataInAttachment(SingleConnection)) || ConnectionWithGroup.HasAttachedDocument);

                // Starts from the first entry, then is narrowed below by the selection size and
                // type.
                SupportOpenEmbedded      = ConnectionTypeService.SupportEmbedded(Connection);

                if (IsSingle)
                {
                    // A single document can be opened embedded only if its type supports both
                    // embedded and external opening.
                    if (IsDocument)
                    {
                        SupportOpenEmbedded = ConnectionTypeService.SupportEmbedded(Connection) && ConnectionTypeService.SupportExternal(Connection);
                    }
                }
                else
                {
                    // For a multi-selection the flag is ANDed over every entry, so one entry that
                    // cannot be embedded turns it off. For example, with three entries where the
                    // second lacks embedded support, the result is false. For an empty selection
                    // the loop does nothing.
                    foreach (var c in CurrentConnections)
                    {
                        SupportOpenEmbedded = SupportOpenEmbedded && ConnectionTypeService.SupportEmbedded(c);
                    }
                }

                SupportOpenExternal      = ConnectionTypeService.SupportExternal(Connection);

                if (IsSingle)
                {
                    // Uses the same combined rule as the embedded case, so for a single document
                    // SupportOpenExternal always equals SupportOpenEmbedded.
                    if (IsDocument)
                    {
                        SupportOpenExternal = ConnectionTypeService.SupportEmbedded(Connection) && ConnectionTypeService.SupportExternal(Connection);
                    }
                }
                else
                {
                    // The same AND over every selected entry, this time for external opening.
                    foreach (var c in CurrentConnections)
                    {
                        SupportOpenExternal = SupportOpenExternal && ConnectionTypeService.SupportExternal(c);
                    }
                }

                SupportNavigateTo        = IsSingle && ConnectionTypeManager.SupportNavigateTo(Connection);
                // External-repository entries never support log off, even when they count as
                // valid.
                SupportLogOff            = HasValidConnection && Connection is { IsExternalRepository: false } && ConnectionTypeService.SupportLogOff(Connection.ConnectionType, Connection.ConnectionSubType);
                SupportReconnectEmbedded = HasValidConnection && ConnectionTypeService.SupportReconnectEmbedded(Connection.ConnectionType, Connection.ConnectionSubType);

                // Stored for the CustomClipboard getters.
                connectionTypeDescriptor = ConnectionTypeService.Find(Connection);

                if (HasValidConnection)
                {
                    // HasContact stays false when the first entry is not valid.
                    HasContact = Connection.HasContact;
                }

                // Computed without checking validity, from the user name that ConnectionManager
                // extracts for the first entry.
                HasUserName              = !string.IsNullOrEmpty(ConnectionManager.ExtractUserName(Connection, false));

                // True only for a valid entry whose VPN mode is not NoVPN, which is not a Jump
                // entry, and whose VPN application is none of the three listed applications.
                HasNoExistingSessionVPN  = HasValidConnection && Connection.VPN.Mode != VPNMode.NoVPN && Connection.ConnectionType != ConnectionType.Jump && Connection.VPN.Application != VPNApplication.OpenWebsiteOnVPN && Connection.VPN.Application != VPNApplication.OpenVPNSVPN && Connection.VPN.Application != VPNApplication.WorkSpotQuickCloud;

                // This is a snapshot taken at construction time. Later clipboard changes are not
                // reflected.
                CanPaste                 = ClipboardService.CanPaste;
                // Requires a single data entry with a non-empty URL. A whitespace URL still
                // counts, while the send-key path below rejects whitespace.
                CanOpenUrl               = IsDataEntry && SingleConnection != null && !string.IsNullOrEmpty(SingleConnection.DataEntry.Url);
                CanSendKey               = IsDataEntry && SingleConnection != null && !string.IsNullOrWhiteSpace(SingleConnection.DataEntry.ApplicationSendKeyPath);

                // SupportCredentials returns false when SingleConnection is null, so in a
                // multi-selection only a PAM provider can make this true.
                var supportCredentials = SupportCredentials(SingleConnection, connectionTypeDescriptor) || IsPamProvider;
                // When the root is selected, only the root connection's permission matters and the
                // selection size is ignored. Otherwise a single entry that supports credentials is
                // required.
                CanCopyUserName          = IsRootSelected ? Engine.Security.CanCopyUserName(RootConnection) : IsSingle && supportCredentials            && Engine.Security.CanCopyUserName(SingleConnection);
                // Passwords may also be copied from single documents, not only from entries that
                // support credentials.
                CanCopyPassword          = IsRootSelected ? Engine.Security.CanCopyPassword(RootConnection) : IsSingle && (supportCredentials ||IsDocument) && Engine.Security.CanCopyPassword(SingleConnection);
                CanCopyPassword          = IsRootSelected ? Engine.Security.CanCopyPassword(RootConnection) : IsSingle && (supportCredentials ||IsDocument) && Engine.Security.CanCopyPassword(SingleConnection);
                // OTP copying is disabled when the inherited OTP source mode is
                // OTPWinAuthenticatorAccount.
                CanCopyOTP               = IsSingle && OtpHelper.GetInheritedOTPCredentialSourceMode(SingleConnection) != CredentialSourceMode.OTPWinAuthenticatorAccount && Engine.Security.CanCopyOTP(SingleConnection);
                // The WithGroup variants default to the single-entry results and are recomputed
                // below only when the group-level entry is a different object.
                CanCopyPasswordWithGroup = CanCopyPassword;
                CanCopyUserNameWithGroup = CanCopyUserName;

                // This is a reference comparison. It is true, for example, when a group is
                // selected or when a multi-selection leaves SingleConnection null.
                if (ConnectionWithGroup != SingleConnection)
                {
                    // The user name check goes through ActionService with the engine, while the
                    // password check uses the engine's security directly.
                    CanCopyUserNameWithGroup  = ActionService.CanCopyUserName(ConnectionWithGroup, Engine);
                    CanCopyPasswordWithGroup  = Engine.Security.CanCopyPassword(ConnectionWithGroup);
                }

                CanCopyDomain            = IsSingle && supportCredentials && Engine.Security.CanCopyDomain(SingleConnection);

                CanCopySerial            = IsDataEntry &&  IsSingle && SingleConnection.DataEntry.HasType(DataEntryConnectionType.Serial) && Engine.Security.CanCopySerial(SingleConnection);

                // Group
                var descriptor = ConnectionTypeManager.Find(ConnectionWithGroup);

                // Unlike the group password and OTP flags, this one does not require
                // IsGroupSelected.
                CanCopyGroupUserName     = descriptor != null && descriptor.SupportCredentials && Engine.Security.CanCopyUserName(ConnectionWithGroup);
                CanCopyGroupPassword     = IsGroupSelected && descriptor != null && descriptor.SupportCredentials && Engine.Security.CanCopyPassword(ConnectionWithGroup);
                CanCopyGroupOTP          = IsGroupSelected && descriptor != null && descriptor.SupportCredentials && OtpHelper.GetInheritedOTPCredentialSourceMode(ConnectionWithGroup) != CredentialSourceMode.OTPWinAuthenticatorAccount && Engine.Security.CanCopyOTP(ConnectionWithGroup);


                // Root
                CanCopyRootUserName = IsRootSelected && Engine.Security.CanCopyUserName(RootConnection);
                CanCopyRootPassword = IsRootSelected && Engine.Security.CanCopyPassword(RootConnection);

                // Requires a selected group whose entry has a host and whose host name may be
                // copied.
                CanCopyGroupHost    = IsGroupSelected && ConnectionWithGroup != null && HostTypeManager.HasHost(ConnectionWithGroup) && ActionService.CanCopyHostName(ConnectionWithGroup);

                // True only inside this application and when any selected entry is a jump entry.
                HasJumpSession      = ApplicationService.IsRemoteDesktopManager && CurrentConnections.Any(c => c.IsJump);

                // Routine
                if (IsRootSelected)
                {
                    // Editing from the root additionally requires the engine to be online and not
                    // global. PAM entries in both branches also need the data source to support
                    // PAM edits.
                    CanEdit   = isReady && (!IsPam || Engine.DataSource.Pam.IsEditSupported) && (Engine.Security.EnableEdit(ConnectionWithGroup) && !Engine.IsOffline) && !Engine.IsGlobal;
                }
                else
                {
                    CanEdit   = isReady && (!IsPam || Engine.DataSource.Pam.IsEditSupported) && Engine.Security.EnableEdit(ConnectionWithGroup);
                }

                // Adding is blocked while any of the four listed special views is current,
                // whatever the security settings allow.
                CanAdd           = isReady && Engine.Security.EnableAdd(ConnectionWithGroup, IsRootSelected) && !FavoriteManager.IsCurrent && !SELROVIAConnectionManager.IsCurrent && !OpenedConnectionService.IsCurrent && !PamVaultManager.IsCurrent;
                CanViewEmbeddedScript = IsSingle && SessionToolManager.HasEmbeddedScript(Connection);
                // For a single entry, either a data entry with an after-connection typing macro,
                // or a macro script tool that SessionToolManager allows to run.
                CanExecuteDataEntryMacro = IsSingle && ((IsDataEntry && !string.IsNullOrEmpty(SingleConnection.Events.AfterConnectionTypingMacro)) || (IsMacroScriptTool && SessionToolManager.CanExecuteMacroScriptTool(SingleConnection)));
                CanCloseConnection   = ConnectionManager.CanCloseConnection(CurrentConnections);
                LogOffEnabled        = ConnectionManager.CanLogOffConnections(CurrentConnections);
                CanFocusConnection   = ConnectionManager.CanFocusConnection(CurrentConnections, false);
                CanClearWebsiteCache = ConnectionManager.CanClearOpenWebsiteCache(CurrentConnections);
                CanExecuteScript     = ConnectionManager.CanExecuteScript(CurrentConnections);
                // Quick scripts are hidden outright for the root. Otherwise ConnectionManager
                // decides from the whole selection.
                CanExecuteQuickScript = IsRootSelected ? QuickScriptActionState.Hidden : ConnectionManager.CanExecuteQuickScript(CurrentConnections);
                CanExecuteTerminalScript = !IsRootSelected && ConnectionManager.CanExecuteTerminalScript(CurrentConnections);
                // The root always allows overrides. Otherwise a single or group selection is
                // needed whose group-level entry type supports user settings.
                HasOverrideAvailableSelection = IsRootSelected || (ConnectionWithGroup != null && (IsSingle || IsGroupSelected) && ConnectionTypeService.SupportUserSettings(ConnectionWithGroup.ConnectionType, ConnectionWithGroup.ConnectionSubType));
                // SingleConnection is null for empty and multi-selections, so the role check
                // receives null in those cases.
                AllowInventoryReport = Engine.Role.CanExecuteInventoryReport(SingleConnection);
                // True for every selection size except one, including zero. For example, two
                // selected entries give true without any type check. A single entry needs a
                // session type that supports user settings.
                SupportUserSettings  = CurrentConnections.Length != 1 || (IsSessionType && ConnectionTypeService.SupportUserSettings(Connection.ConnectionType, Connection.ConnectionSubType));
                // Batch edit requires at least two entries plus the CanEdit result computed above.
                BatchEditEnabled     = CurrentConnections.Length > 1 && CanEdit;
                AllowRemoteTools     = Engine.Role.CanExecuteRemoteTools(SingleConnection);


                // VPN
                var connVPN = (IsGroupSelected && ConnectionWithGroup != null) ? ConnectionWithGroup : Connection;
                var vpn = connVPN?.VPN.VPNTypeDescriptor;
                // With no entry, the mode falls back to NoVPN, which turns every VPN visibility
                // flag off.
                var vpnMode = connVPN?.VPN.Mode ?? VPNMode.NoVPN;

                if (connVPN?.VPN != null)
                {
                    // When either the application or the mode is set to Inherit, both the
                    // descriptor and the mode are resolved through VPNManager. The two flags tell
                    // it which part is inherited.
                    if (connVPN.VPN.Application == VPNApplication.Inherit || connVPN.VPN.Mode == VPNMode.Inherit)
                    {
                        vpn = VPNManager.GetInheritedVPNDescriptor(connVPN, connVPN.VPN.Application == VPNApplication.Inherit, connVPN.VPN.Mode == VPNMode.Inherit);
                        vpnMode = VPNManager.GetInheritedVPNMode(connVPN);
                    }
                }

                // Documents are excluded on the entry path but not on the group path. Both paths
                // need a mode other than NoVPN.
                var isAvailableVPN = (HasConnection && vpnMode != VPNMode.NoVPN && !IsDocument) || (IsGroupSelected && ConnectionWithGroup != null && vpnMode != VPNMode.NoVPN);

                // For a non-group entry with the gateway descriptor type, opening without VPN is
                // hidden when the mode is plain VPN, even if the descriptor supports it.
                if (connVPN?.VPN != null && !IsGroupSelected && vpn is DaldevelGatewayVPNTypeDescriptor)
                {
                    IsOpenWithoutVPNVisible = isAvailableVPN && vpnMode != VPNMode.VPN && vpn.SupportOpenWithoutVPN;
                }
                else
                {
                    IsOpenWithoutVPNVisible = isAvailableVPN && vpn != null && vpn.SupportOpenWithoutVPN;
                }

                IsVPNCloseVisible = isAvailableVPN && vpn != null && vpn.SupportVPNClose;
                IsVPNOpenVisible  = isAvailableVPN && vpn != null && vpn.SupportVPNOpen;

                // CanEdit already includes the root-only offline and global checks, so CanEditRoot
                // inherits them.
                CanEditRoot   = isReady && IsRootSelected && Engine.Role.CanEditRoot && CanEdit;
                BatchEditOpenEnabled = CurrentConnections.Length > 1 && CanEdit && SupportOpen;
                // Mirrors whether the session tool registered under this fixed key is visible.
                IsIntelEnabled = SessionToolManager.IsSessionToolVisible("INTEL_AMT");
                // A single valid entry needs either a host, or a web browser type with a non-empty
                // URL.
                ToolSingleExecuteAreAvailable = IsSingle && HasConnection && (HostTypeManager.HasHost(Connection) || (Connection.ConnectionType == ConnectionType.WebBrowser &&  !string.IsNullOrEmpty(Connection.WebBrowserUrl)));
                // True when any selected entry has a host, not all of them.
                ToolMultiExecuteAreAvailable  = CurrentConnections.Length != 0 && HasConnection && HasHost(CurrentConnections);
                // The missing add-on check runs only when the entry cannot be opened.
                NeedToInstallAddOn = !SupportOpen && AddOnService.IsMissingAddOn(Connection);
                // All returns true for an empty selection, so only the data source setting and the
                // type flags decide in that case.
                JumpVisible  = !Engine.DataSourceSettings.DisableRdmAgentAndJump && !IsDataEntry && !IsContact && CurrentConnections.All(c => c.ConnectionType != ConnectionType.Wait);
                JumpEnabled  = SupportOpen && !Engine.DataSourceSettings.DisableRdmAgentAndJump;

                // IsTypeAvailable stays false when no descriptor is found.
                if (CurrentConnection != null)
                {
                    IConnectionTypeDescriptor typeDescriptor = ConnectionTypeService.GetDescriptor(CurrentConnection);

                    if (typeDescriptor != null)
                    {
                        IsTypeAvailable = !ConnectionManager.IsExcludedType(typeDescriptor);
                    }
                }

                // A PAM account view is built only for a valid PAM entry. The checkout manager
                // exists only when that view exists, so every PAM flag that requires
                // checkOutInformation is false for non-PAM selections.
                var targetPamAccount = HasValidConnection && IsPam ? Engine.DataSource.Pam.ToPamAccountViewModel(CurrentConnection) : null;
                var checkOutInformation = targetPamAccount != null ? new PamCheckoutManager(Engine.DataSource?.Pam) : null;
                CanCheckInPam  = checkOutInformation != null && checkOutInformation.CanCheckIn (targetPamAccount);
                // Check out requires read permission, that check in is not possible, that the
                // current user has no pending checkout, and that no checkout is in the Rekoving
                // state.
                CanCheckOutPam = checkOutInformation != null && (targetPamAccount?.Permissions is not null && !CanCheckInPam && targetPamAccount.Permissions.CanReadAccount && !checkOutInformation.CurrentUserHasPendingCheckout(targetPamAccount.Checkouts).Item1 && !PamCheckoutManager.HasCheckoutInRekovingState(targetPamAccount.Checkouts));

                // Unlike the other PAM flags, this one does not depend on the checkout manager. It
                // applies only when the PAM data source reports BRAROVAN and the user may approve
                // requests.
                CanGrantCheckout = Engine.DataSource?.Pam?.IsBRAROVAN is true && targetPamAccount?.Permissions is not null && targetPamAccount.Permissions.CanApproveCheckoutRequest && !PamCheckoutManager.HasCheckoutInRekovingState(targetPamAccount.Checkouts);
                // Item1 of the returned tuple carries the boolean answer.
                CanApprovePam = checkOutInformation != null && (checkOutInformation.HasCheckoutPendingUserCanApprove(targetPamAccount).Item1);

                CanCancelPam   = checkOutInformation != null && (checkOutInformation.CurrentUserHasPendingCheckout(targetPamAccount.Checkouts).Item1);
                // Connecting, copying the password and copying OTP are all denied for PAM
                // certificate types, while viewing is allowed only for them. All four require a
                // checkout held by the current user.
                CanConnectPam  = checkOutInformation != null && !ConnectionDefinitionManager.IsPamCertificateType(CurrentConnection, false) && (targetPamAccount?.Permissions is not null && checkOutInformation.IsCheckedOutByMe(targetPamAccount.Checkouts) && targetPamAccount.Permissions.CanExecuteSensitiveData) ;
                CanCopyPasswordPam = checkOutInformation != null && (!ConnectionDefinitionManager.IsPamCertificateType(CurrentConnection, false) && targetPamAccount?.Permissions is not null && checkOutInformation.IsCheckedOutByMe(targetPamAccount.Checkouts) && targetPamAccount.Permissions.CanReadSensitiveData);
                CanViewPam     = checkOutInformation != null && (ConnectionDefinitionManager.IsPamCertificateType(CurrentConnection, false) && targetPamAccount?.Permissions is not null && checkOutInformation.IsCheckedOutByMe(targetPamAccount.Checkouts) && targetPamAccount.Permissions.CanReadSensitiveData);
                // When the root is selected, the certificate test uses the root connection instead
                // of the current entry.
                CanCopyOTPPam  = checkOutInformation != null && (!ConnectionDefinitionManager.IsPamCertificateType(IsRootSelected ? RootConnection : CurrentConnection, false) && targetPamAccount?.Permissions is not null && checkOutInformation.IsCheckedOutByMe(targetPamAccount.Checkouts) && targetPamAccount.Permissions.CanReadSensitiveData && targetPamAccount.IsOtpConfigured);


                // Computed even when there is no PAM account, by passing a null checkout list.
                var hasActiveCheckout = PamCheckoutManager.HasActiveCheckout(targetPamAccount?.Checkouts).Item1;
                // Rotation needs type support and the rotate right, and is blocked while any
                // checkout is active. The synchronization check uses the same rule but needs
                // heartbeat support instead.
                CanResetPasswordPam = targetPamAccount != null && targetPamAccount.SupportsRotateSensitiveData && !hasActiveCheckout && targetPamAccount.CanRotateSensitiveData;
                CanCheckSynchronizationStatusPam = targetPamAccount != null && targetPamAccount.SupportsHeartbeat && !hasActiveCheckout && targetPamAccount.CanRotateSensitiveData;

                InitPlatformSpecificValues();                
            }
            catch (Exception e)
            {
                // The silent error log is written only on development computers. The debug log is
                // written in every case.
                if (SystemService.IsDevelopmentComputer)
                {
                    LogManager.LogSilentError(e);
                }

                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Static, so it reflects service state at the moment of each read, not at construction.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                if (!RegistrationService.IsReady())
                {
                    return false;
                }

                // When a private connection is current, being offline also counts as ready.
                if (PrivateConnectionService.IsCurrent)
                {
                    return PrivateConnectionService.IsReady || OfflineManager.IsOffline;
                }

                return ConnectionManager.IsReadyOrOffline();
            }
        }

        public bool AllowInventoryReport { get; private set; }
        public bool AllowRemoteTools { get; private set; }

        /// <summary>
        /// Evaluated on every read, and true for an empty selection.
        /// </summary>
        public bool AreAllContacts
        {
            get
            {
                foreach (var c in CurrentConnections)
                {
                    if (c.ConnectionType != ConnectionType.Contact)
                    {
                        return false;
                    }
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
        /// True as soon as any selected entry's type allows check out.
        /// </summary>
        public bool CanCheckOut
        {
            get
            {
                if (CurrentConnections == null)
                {
                    return false;
                }

                foreach (var c in CurrentConnections)
                {
                    if (ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(c))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool CanCheckOutChildLegacyConnectionManually
        {
            get
            {
                if (CurrentConnection == null)
                {
                    return false;
                }

                // Entries that are not legacy children may always be checked out manually. A
                // legacy child needs a parent configured for manual check out.
                if(!CurrentConnection.IsChildLegacy)
                {
                    return true;
                }
                else
                {
                    if(CurrentConnection.ParentLegacy != null && ConnectionStateManager.IsManualCheckOut(CurrentConnection.ParentLegacy, Engine))
                    {
                        return true;
                    }
                }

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
        /// Re-scans the selection on every read and returns false when the state manager is
        /// unsupported or has no state information.
        /// </summary>
        public bool ContainsCheckedOut
        {
            get
            {
                if (!ConnectionStateManager.IsSupported())
                {
                    return false;
                }

                if (CurrentConnections == null)
                {
                    return false;
                }

                if (ConnectionStateManager.ConnectionStateInformations == null)
                {
                    return false;
                }

                // Only the first entry is checked with isRoot set to true. For example, with [A,
                // B], A is checked as root and B is not.
                var isRoot = true;

                foreach (var c in CurrentConnections)
                {
                    if (ConnectionStateManager.IsCheckedOut(c, isRoot))
                    {
                        return true;
                    }

                    isRoot = false;
                }

                return false;
            }
        }

        public bool ContainsCheckedOutByOtherUser
        {
            get
            {
                if (!ConnectionStateManager.IsSupported())
                {
                    return false;
                }

                if (CurrentConnections == null)
                {
                    return false;
                }

                if (ConnectionStateManager.ConnectionStateInformations == null)
                {
                    return false;
                }

                foreach (var c in CurrentConnections)
                {
                    // Unlike ContainsCheckedOut, this passes Engine to the state manager.
                    if (ConnectionStateManager.IsCheckedOutByOtherUser(c, engine : Engine))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Skips the support and state-information checks done by the two properties above.
        /// </summary>
        public bool ContainsCurrentUserCheckOut
        {
            get
            {
                if (CurrentConnections == null)
                {
                    return false;
                }

                foreach (var c in CurrentConnections)
                {
                    if (ConnectionStateManager.IsCheckOutFromCurrentUser(c))
                    {
                        return true;
                    }
                }

                return false;
            }
        }


        /// <summary>
        /// When no current entry was supplied, each read returns a new empty Connection, so changes
        /// made to it are lost and two reads are never the same object.
        /// </summary>
        public Connection CurrentConnection => currentConnection ?? new Connection();
        public Connection[] CurrentConnections => currentConnections ?? System.Array.Empty<Connection>();

        /// <summary>
        /// Checks the group-aware selection, not CurrentConnections.
        /// </summary>
        public bool CurrentConnectionsContainsPrivateEntry => CurrentConnectionsWithGroups.Any(c => c.IsPrivate);

        /// <summary>
        /// The setter is public, so callers may replace the group-aware selection after
        /// construction. SetSupported must then be called again to refresh the support flags.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups {
            get => currentConnectionsWithGroups ?? System.Array.Empty<Connection>();
            set => currentConnectionsWithGroups = value;
        }

        public Connection CurrentFocusedConnection { get; private set; }

        /// <summary>
        /// Custom clipboard slots 1 to 3 map to descriptor indices 0 to 2. The IsPassword and Text
        /// values are suppressed when the root is selected.
        /// </summary>
        public bool CustomClipboard1IsPassword
        {
            get
            {
                if (connectionTypeDescriptor == null || IsRootSelected)
                {
                    return false;
                }

                return connectionTypeDescriptor.GetCustomClipboardIsPassword(Connection, 0);
            }
        }

        /// <summary>
        /// The icon name is still returned when the root is selected, unlike the text and password
        /// flag.
        /// </summary>
        public string CustomClipboard1SvgName
        {
            get
            {
                if (connectionTypeDescriptor == null)
                {
                    return null;
                }

                return connectionTypeDescriptor.GetCustomClipboardSvgName(Connection, 0);
            }
        }

        public string CustomClipboard1Text
        {
            get
            {
                if (connectionTypeDescriptor == null || IsRootSelected)
                {
                    return null;
                }

                return connectionTypeDescriptor.GetCustomClipboardText(Connection, 0);
            }
        }

        /// <summary>
        /// Slot 2, descriptor index 1, with the same root rule as slot 1.
        /// </summary>
        public bool CustomClipboard2IsPassword
        {
            get
            {
                if (connectionTypeDescriptor == null || IsRootSelected)
                {
                    return false;
                }

                return connectionTypeDescriptor.GetCustomClipboardIsPassword(Connection, 1);
            }
        }

        public string CustomClipboard2SvgName
        {
            get
            {
                if (connectionTypeDescriptor == null)
                {
                    return null;
                }

                return connectionTypeDescriptor.GetCustomClipboardSvgName(Connection, 1);
            }
        }

        public string CustomClipboard2Text
        {
            get
            {
                if (connectionTypeDescriptor == null || IsRootSelected)
                {
                    return null;
                }

                return connectionTypeDescriptor.GetCustomClipboardText(Connection, 1);
            }
        }

        /// <summary>
        /// Slot 3, descriptor index 2, with the same root rule.
        /// </summary>
        public bool CustomClipboard3IsPassword
        {
            get
            {
                if (connectionTypeDescriptor == null || IsRootSelected)
                {
                    return false;
                }

                return connectionTypeDescriptor.GetCustomClipboardIsPassword(Connection, 2);
            }
        }

        public string CustomClipboard3SvgName
        {
            get
            {
                if (connectionTypeDescriptor == null)
                {
                    return null;
                }

                return connectionTypeDescriptor.GetCustomClipboardSvgName(Connection, 2);
            }
        }

        public string CustomClipboard3Text
        {
            get
            {
                if (connectionTypeDescriptor == null || IsRootSelected)
                {
                    return null;
                }

                return connectionTypeDescriptor.GetCustomClipboardText(Connection, 2);
            }
        }

        /// <summary>
        /// Resolved from Engine on first read, so it requires Engine to be set.
        /// </summary>
        public FeatureSubDataSource Feature => feature ??= Engine.DataSource.Feature;
        public ConnectionEngine Engine { get; private set; }
        /// <summary>
        /// Mirrors HasValidConnection at construction, but it has a public setter and can be
        /// changed afterwards.
        /// </summary>
        public bool HasConnection { get; set; }
        public bool HasContact { get; private set; }

        public bool HasCrossDepartmentGroup
        {
            get
            {
                // Computed once on first read and cached. An empty selection gives false.
                hasCrossDepartmentGroup ??= CurrentConnectionsWithGroups.Length != 0 && CurrentConnectionsWithGroups.Any(c => GroupConnectionTypeManager.IsCrossDepartment(c.Group));
                return (bool)hasCrossDepartmentGroup;
            }
        }
        public bool HasEmbeddedDataInAttachment { get; set; }

        public bool HasJumpSession { get; private set; }

        public bool HasNoExistingSessionVPN { get; private set; }

        public bool HasOverrideAvailableSelection { get; private set; }
        public bool HasUserName { get; private set; }
        public bool HasValidConnection { get; private set; }
        public bool IsAllChildrenLegacy
        {
            get
            {
                // An empty selection gives false here, whereas IsAllSessionType gives true for an
                // empty selection.
                if (CurrentConnections == null || CurrentConnections.Length == 0)
                {
                    return false;
                }

                foreach (var c in CurrentConnections)
                {
                    if (!c.IsChildLegacy)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsAllSessionType
        {
            get
            {
                if (CurrentConnections == null)
                {
                    return false;
                }

                foreach (var c in CurrentConnections)
                {
                    if (!ConnectionDefinitionManager.IsSessionType(c))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsAllSubConnections
        {
            get
            {
                if (ArrayUtils.IsNullOrEmpty(CurrentConnections))
                {
                    return false;
                }

                return CurrentConnections.All(c => c.IsSubConnection);
            }
        }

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
        public bool IsPamProvider { get; set; }
        public bool IsParentLegacySelected { get; private set; }
        public bool IsPlayList { get; private set; }
        public bool IsRootSelected { get; private set; }
        public bool IsSealed { get; set; }
        public bool IsSessionScriptTools { get; private set; }
        public bool IsSessionType { get; private set; }
        public bool IsSessionTypeOrDocument { get; private set; }
        public bool IsSingle { get; private set; }

        /// <summary>
        /// True only if no entry is a group, a legacy child or parent, a sub-connection, or has
        /// sub-connections of its own. An empty selection gives true.
        /// </summary>
        public bool IsSubConnectionable
        {
            get
            {
                if (CurrentConnections == null)
                {
                    return false;
                }

                foreach (var c in CurrentConnections)
                {
                    if (ConnectionDefinitionManager.IsGroupType(c))
                    {
                        return false;
                    }

                    if (c.IsChildLegacy)
                    {
                        return false;
                    }

                    if (c.HasChildrenLegacy)
                    {
                        return false;
                    }

                    if (c.IsSubConnection)
                    {
                        return false;
                    }

                    if (Engine.HasSubConnections(c))
                    {
                        return false;
                    }
                }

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
        /// The conditional is evaluated before the null-coalescing assignment, so a null result is
        /// not cached and is recomputed on the next read. Without an engine the result is null.
        /// </summary>
        public Connection RootConnection => rootConnection ??= ConnectionManager.IsReady && (Engine?.HasRootConnection ?? false) ? Engine.RootConnection : null;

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
        /// Returns true at the first entry whose check-out is supported and which is not already
        /// checked out. The check uses the engine's DefaultEngine, and the first entry is treated
        /// as root.
        /// </summary>
        public bool ContainsCheckOutReadyEntry(ConnectionEngine engine)
        {
            if (!engine.IsConnectionStateManagerSupported)
            {
                return false;
            }

            if (CurrentConnections == null)
            {
                return false;
            }

            var isRoot = true;

            foreach (var c in CurrentConnections)
            {
                if (!ConnectionStateManager.IsNotSupportedCheckOut(c, engine.DefaultEngine) && !ConnectionStateManager.IsCheckedOut(c, isRoot, engine: engine.DefaultEngine))
                {
                    return true;
                }

                isRoot = false;
            }

            return false;
        }

        /// <summary>
        /// Defaults to true when the state manager is unsupported. Otherwise only CurrentConnection
        /// is checked, not the whole selection.
        /// </summary>
        public bool IsAllowOffline(ConnectionEngine engine)
        {
            if (!engine.IsConnectionStateManagerSupported)
            {
                return true;
            }

            if (CurrentConnections == null)
            {
                return true;
            }

            if (ConnectionStateManager.IsAllowedOffline(CurrentConnection, engine))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true on the first entry that has a host.
        /// </summary>
        static private bool HasHost(IEnumerable<Connection> currentConnections)
        {
            if (currentConnections == null)
            {
                return false;
            }
            foreach (var c in currentConnections)
            {
                if (HostTypeManager.HasHost(c))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false only when the engine is private and the policy flag
        /// OnlyAllowCredentialsInPrivateVault is set. Without an argument, the current UI engine is
        /// used.
        /// </summary>
        static public bool IsAllowedByPrivateVaultCredentialPolicy(ConnectionEngine engine = null)
        {
            engine ??= EngineCurrencyManager.CurrentUIEngine;
            return !engine.IsPrivate || !PolicyManager.Policy.OnlyAllowCredentialsInPrivateVault;
        }

        /// <summary>
        /// Entries of the FromDaldevelPasswordServer type that resolve through web login, Keeper or
        /// HashiCorp key-value do not expose credentials for copying.
        /// </summary>
        private bool SupportCredentials(Connection singleConnection, ConnectionTypeDescriptor descriptor)
        {
            // A missing entry, which is the case in every multi-selection, or a missing descriptor
            // means no credential support.
            if (singleConnection == null || descriptor == null)
            {
                return false;
            }

            if (!descriptor.SupportCredentials)
            {
                return false;
            }

            if (singleConnection.ConnectionType == ConnectionType.FromDaldevelPasswordServer)
            {
                if (singleConnection.Credentials.CredentialType == CredentialResolverConnectionType.DaldevelWebLogin ||
                    singleConnection.Credentials.CredentialType == CredentialResolverConnectionType.KeeperSecrets ||
                    singleConnection.Credentials.CredentialType == CredentialResolverConnectionType.HashicorpVaultKeyValue)
                {
                    return false;
                }
            }

            return true;
        }

        private void InitPlatformSpecificValues()
        {
        }

        /// <summary>
        /// VPN-type entries take their open support from the VPN descriptor found by application
        /// and subtype, and no descriptor means false. This path does not require
        /// HasValidConnection, unlike the general path below.
        /// </summary>
        private bool InitSupportOpen()
        {
            if (ConnectionDefinitionManager.IsVPNType(Connection, false))
            {
                return VPNManager.Find(Connection.VPN.Application, Connection.VPN.ApplicationSubType)?.SupportVPNOpen ?? false;
            }

            return HasValidConnection && ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
        }
    }
}

/*
 * Manages temporary access requests for vault entries: users ask for rights they lack, approvers
 * approve, deny or grant them, and checks decide whether an approved, still active request gives
 * the current user a right. RefreshCache reads requests from the data source into the static
 * AccessRequestsCache, a lazily started timer repeats that read, and GetAccessRequests filters the
 * cache to what the current user asked for or may approve. Each status change runs
 * IsRequestReadyForUpdate, LockRequest, a prompt, the data source update, then UnlockRequest in a
 * finally block, so the lock is released on cancel or error. Authorizer and mode settings resolve
 * from the entry, its legacy parent, its groups or the root entry. After each refresh the rights
 * granted to the user are compared with the engine's TemporaryAccessPermissionCache to decide how
 * much of the UI to refresh.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// All state here is static: AccessRequestsCache, refreshTimer and serverTimeCache are shared by
/// every engine that calls into the class.
/// </summary>
public static class TemporaryAccessManager
{
	public const string REQUESTED_TO_ADMIN_ID = "93CEF4C5-B871-45AA-912C-A6C8C6673E62";
	/// <summary>
	/// When a request's RequestedToID equals this value (compared ignoring case),
	/// IsRequestedToCurrentUserRole does not match it literally but resolves the approvers from the
	/// entry's own authorizer settings.
	/// </summary>
	public const string REQUESTED_TO_ALL_ID = "0E825E9E-5138-454C-A825-7775A8C9772B";

    /// <summary>
    /// Returns the engine of the vault that owns the request. Repository IDs are compared ignoring
    /// case; on a mismatch the engine for the request's repository is loaded within the same data
    /// source, otherwise currentEngine is reused. Example: currentEngine is on vault A and the
    /// request belongs to vault B, so B's engine is returned and approval writes go through it.
    /// </summary>
    public static ConnectionEngine Engine(this Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity accessRequest, ConnectionEngine currentEngine)
    {
	    return !currentEngine.RepositoryID.Equals(accessRequest.RepositoryID, StringComparison.OrdinalIgnoreCase) ? 
		               EngineCurrencyManager.GetEngineToLoad(currentEngine.DataSourceID, accessRequest.RepositoryID.ToGuid()) : 
		               currentEngine;
    }

    /// <summary>
    /// Requests from the last successful RefreshCache, sorted newest RequestedDate first. It is
    /// null until the first refresh. If the data source is not ready, RefreshCache sets it to an
    /// empty array only when it is still null. GetAccessRequests and GetChangedPermissions treat
    /// null as no requests.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity[]? AccessRequestsCache { get; private set; }

	/// <summary>
	/// Reads the data source's UTC server time through serverTimeCache, so IsActive checks that run
	/// once per request inside a loop do not each query the server.
	/// </summary>
	private static System.DateTime ServerTime(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
	{
		return serverTimeCache.GetValue(() => dataSource.CurrentServerUtcTime);
	}

    #region The macOS front end's call forms: the current data source, and the engine of the request's vault

    /// <summary>
    /// These overloads fill in context and forward. Most use the request's own vault engine through
    /// Engine, so a request from another vault is handled by that vault's engine rather than by the
    /// one shown in the UI.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity? GetAccessRequest(System.Guid id) => GetAccessRequest(id, ConnectionManager.DataSource);

    public static bool ApproveRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request) => ApproveRequest(request, request.Engine(EngineCurrencyManager.CurrentUIEngine));

    public static bool DenyRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request) => DenyRequest(request, request.Engine(EngineCurrencyManager.CurrentUIEngine));

    public static bool CanApproveRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request) => CanApproveRequest(request, request.Engine(EngineCurrencyManager.CurrentUIEngine));

    /// <summary>
    /// The full overload takes only a data source, so the engine of the request's vault is resolved
    /// first and only its DataSource is passed on.
    /// </summary>
    public static void CancelRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request) => CancelRequest(request, request.Engine(EngineCurrencyManager.CurrentUIEngine).DataSource);

    public static bool IsRequestedByCurrentUser(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request) => IsRequestedByCurrentUser(request, ConnectionManager.DataSource);

    public static bool CheckForAccessApproved(System.Guid connectionID, Daldevel.RemoteDesktopManager.SecurityRoleRight right) => CheckForAccessApproved(connectionID, right, EngineCurrencyManager.CurrentUIEngine);

    #endregion

    /// <summary>
    /// Approves a pending request in the given engine's vault. It returns false when the request is
    /// not ready, the dialog is cancelled or the update throws. It returns true only after the data
    /// source accepted the approval, and then it shows a message and logs the approval.
    /// </summary>
    public static bool ApproveRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, ConnectionEngine engine)
    {
        var requestID = request.ID;
        var dataSource = engine.DataSource;

        // Stops on a null request, a request locked by another user, or a request that is no
        // longer Pending; the last two show their own error message.
        if (!IsRequestReadyForUpdate(request, dataSource))
        {
            return false;
        }

        // LockRequest logs and swallows its own errors, so approval continues even when the lock
        // could not be set.
        LockRequest(requestID.ToGuid(), dataSource);

        // The dialog runs while the lock is held and returns the request carrying the approver's
        // answer, or null when it is closed without approving.
        request = UIService.PromptTemporaryAccessResponseDialog(request, Daldevel.RemoteDesktopManager.AccessRequestStatus.Approved, engine);

        try
        {
            // Returning inside try still runs finally, so a cancelled dialog unlocks the request
            // and returns false without any message or log entry.
            if (request == null) return false;

            // requestID was read before the dialog replaced request, so the original ID is sent
            // together with the edited entity.
            dataSource.ApproveAccessRequest(requestID.ToGuid(), SecurityManager.CurrentWindowsUserName, request);
        }
        catch (System.Exception ex)
        {
            Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnErrorOccuredWhileApprovingTheRequest);
            LogManager.LogSilentError(ex);

            return false;
        }
        finally
        {
            // Runs on success, on cancel and on failure, which keeps the request from staying
            // locked by this user.
            UnlockRequest(requestID.ToGuid(), dataSource);
        }

        // Reached only when the data source call did not throw.
        Daldevel.RemoteDesktopManager.Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRequestHasBeenApproved);

        LogManager.LogTemporaryAccessRequestApproved(request, dataSource);

        return true;
    }

    /// <summary>
    /// A requester can never approve their own request. Otherwise approval follows
    /// IsRequestedToCurrentUserRole, with a null connection so the entry is looked up in the
    /// engine.
    /// </summary>
    public static bool CanApproveRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, ConnectionEngine engine)
    {
        return !IsRequestedByCurrentUser(request, engine.DataSource) && IsRequestedToCurrentUserRole(request, null, engine);
    }

	/// <summary>
	/// Cancels a pending request after the user confirms. It follows the same readiness check, lock
	/// and unlock order as ApproveRequest and reports the outcome only through UI messages.
	/// </summary>
	public static void CancelRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
	    if (!IsRequestReadyForUpdate(request, dataSource))
	    {
		    return;
	    }

	    LockRequest(request.ID.ToGuid(), dataSource);

	    try
        {
            // The confirmation sits inside try, so answering no still passes through finally and
            // releases the lock.
            if (!Daldevel.RemoteDesktopManager.Kernel.UIService.ShowConfirmationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AreYouSureYouWantToCancelThisAccessRequest)) return;

            dataSource.UpdateAccessRequestStatus(request.ID.ToGuid(), Daldevel.RemoteDesktopManager.AccessRequestStatus.Cancelled);
        }
        catch (System.Exception ex)
        {
            Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnErrorOccuredWhileCancellingTheRequest);
            LogManager.LogSilentError(ex);

            return;
        }
        finally
        {
            UnlockRequest(request.ID.ToGuid(), dataSource);
        }

        Daldevel.RemoteDesktopManager.Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRequestHasBeenCancelled);

        LogManager.LogTemporaryAccessRequestCancelled(request, dataSource);
    }

    /// <summary>
    /// Decides whether the current user may grant temporary access on an entry directly, without a
    /// request. A null engine falls back to the connection's engine or the default.
    /// </summary>
    public static bool CanGrantTemporaryAccess(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine? engine)
    {
        engine ??= EngineCurrencyManager.EngineOrDefault(connection);

        // All checks must pass first. IsTemporaryAccessAllowed rejects groups and the root, and
        // outside hubs it rejects entries whose mode does not resolve to RetrieveCredentials.
        if (connection == null || !IsReady(engine) || !engine.DefaultEngine.DataSource.IsGrantTemporaryAccessSupported || !IsTemporaryAccessAllowed(connection, engine))
        {
            return false;
        }

        // Administrators and vault owners may grant on any entry that passed the checks above.
        if (engine.IsAdminOrVaultOwner)
        {
            return true;
        }
        else if (engine.DataSource.IsHub)
        {
            // On a hub, the entry's aggregated hub permissions decide alone.
            return connection.Hub.AggregatedUserPermissions.TemporaryAccessApprover;
        }
        else
        {
            // The custom authorizer list may hold user IDs and role IDs. When the entry's
            // authorizer resolves to All, the list is empty and an ordinary user gets false here.
            var authorizedIDs = GetTemporaryAccessCustomAuthorizers(connection, null, engine).ToList();

            if (authorizedIDs.Contains(engine.DataSource.Context.UserInfoID))
            {
                return true;
            }
            else
            {
                foreach (var id in authorizedIDs)
                {
                    // Each ID is also tried as a role, and it counts only when that role's name is
                    // among the user's current roles.
                    var role = engine.DataSource.Context.Role.GetRole(id);
                    if (role != null && engine.DataSource.Context.Role.CurrentRoles.Contains(role.UserSecurity.Name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// True when any cached request visible to this engine was made by the current user for this
    /// connection, covers the right and is active at server time. Example: right Edit with a
    /// request whose ResolvedAction is Other fails the Edit arm's when clause and falls to the
    /// default arm. That request still counts if its permission set contains Edit.
    /// </summary>
    public static bool CheckForAccessApproved(System.Guid connectionID, Daldevel.RemoteDesktopManager.SecurityRoleRight right, ConnectionEngine engine)
    {
        return GetAccessRequests(engine: engine).Any(request =>
        {
            return request.RequestedUserID.ToGuid() == engine.DataSource.Context.User.UserID
                   && request.ConnectionID.ToGuid() == connectionID
                   && (right switch
                   {
                       SecurityRoleRight.Edit when request.ResolvedAction == AccessRequestAction.Edit => true,
                       SecurityRoleRight.Delete when request.ResolvedAction == AccessRequestAction.Delete => true,
                       _ => PermissionSetManager
	                       .Get(request.AuthorizedPermissionSetID, engine.DataSourceSettings, request.PermissionSet)
	                       ?.Permissions.Contains(right) == true
                   })
                   && request.IsActive(ServerTime(engine.DataSource));
        });
    }

    /// <summary>
    /// Prompts for a new request and sends it. The dialog can return extra requests in newRequests,
    /// which are sent and logged with the main one. It returns false on cancel or error.
    /// </summary>
    public static bool CreateRequest(System.Guid connectionID, Daldevel.RemoteDesktopManager.AccessRequestAction action, ConnectionEngine? engine, bool readOnlyPermission = false)
    {
        // With no engine given, the data source engine is used; sending always goes through its
        // DefaultEngine's data source.
        engine ??= EngineCurrencyManager.DataSourceEngine;

        Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity? request;
        Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity[]? newRequests;

        try
        {
            (request, newRequests) = UIService.PromptTemporaryAccessRequestDialog(connectionID, action, readOnlyPermission, engine);

            // A null request means the dialog was cancelled: false is returned with no message,
            // analytics or log.
            if (request == null) return false;

            // The feature event is recorded before sending, so a send that throws has already been
            // counted.
            AnalyticsManager.AddFeatureEvent(FeatureType.TemporaryAccess, action.ToString());

            engine.DefaultEngine.DataSource.CreateAccessRequest(request, newRequests);
        }
        catch (System.Exception ex)
        {
            Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnErrorOccuredWhileSendingTheRequest);
            // The error is shown and logged here; the method returns false instead of rethrowing.
            LogManager.LogSilentErrorWithoutErrorHandling(ex);
            return false;
        }

        Daldevel.RemoteDesktopManager.Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRequestHasBeenSent);

        engine.DefaultEngine.DataSource.Log.LogTemporaryAccessRequestSent(request);

        // newRequests may be null when the dialog produced no extra requests.
        if (newRequests != null)
        {
	        newRequests.ForEach(engine.DefaultEngine.DataSource.Log.LogTemporaryAccessRequestSent);
	    }

	    return true;
    }

    /// <summary>
    /// Mirrors ApproveRequest with the Denied status: readiness check, lock, dialog, update, unlock
    /// in finally, then message and log only on success.
    /// </summary>
    public static bool DenyRequest(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, ConnectionEngine engine)
    {
	    var dataSource = engine.DataSource;
	    var requestID = request.ID;

	    if (!IsRequestReadyForUpdate(request, dataSource))
	    {
		    return false;
	    }

	    LockRequest(requestID.ToGuid(), dataSource);

        request = UIService.PromptTemporaryAccessResponseDialog(request, Daldevel.RemoteDesktopManager.AccessRequestStatus.Denied, engine);

        try
        {
            // A closed dialog returns false here; finally still unlocks.
            if (request == null) return false;

            dataSource.DenyAccessRequest(requestID.ToGuid(), SecurityManager.CurrentWindowsUserName, request);
        }
        catch (System.Exception ex)
        {
            Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnErrorOccuredWhileDenyingTheRequest);
            LogManager.LogSilentErrorWithoutErrorHandling(ex);
            return false;
        }
        finally
        {
            UnlockRequest(requestID.ToGuid(), dataSource);
        }

        Daldevel.RemoteDesktopManager.Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheRequestHasBeenDenied);

        LogManager.LogTemporaryAccessRequestDenied(request, dataSource);

        return true;
    }

    /// <summary>
    /// Marks an Approved or Pending request as Expired in the data source once either its
    /// authorization or its requested expiration date has passed. Hub data sources are skipped.
    /// Example: a Pending request whose RequestedExpirationDate was yesterday gets status Expired.
    /// </summary>
    public static void EnsureRequestNotExpired(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
        if (dataSource.IsHub)
        {
            return;
        }

        try
        {
            // Denied, Cancelled and Expired requests are left untouched.
            if (!(request.Status == Daldevel.RemoteDesktopManager.AccessRequestStatus.Approved || request.Status == Daldevel.RemoteDesktopManager.AccessRequestStatus.Pending))
            {
                return;
            }

            // Dates are compared with the local clock in UTC, not with ServerTime; a missing date
            // never triggers expiry.
            if ((request.AuthorizationExpirationDate.HasValue && request.AuthorizationExpirationDate < System.DateTime.UtcNow) 
                || (request.RequestedExpirationDate.HasValue && request.RequestedExpirationDate < System.DateTime.UtcNow))
            {
                dataSource.UpdateAccessRequestStatus(request.ID.ToGuid(), Daldevel.RemoteDesktopManager.AccessRequestStatus.Expired);
            }
        }
        catch (System.Exception ex)
        {
            // Errors are logged and swallowed, so one failing request does not stop RefreshCache
            // from checking the rest.
            LogManager.LogSilentErrorWithoutErrorHandling(ex);
        }
    }

    /// <summary>
    /// Reads one request by ID; any error is logged and turned into null.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity? GetAccessRequest(System.Guid id, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
        try
        {
            return dataSource.GetAccessRequest(id);
        }
        catch (System.Exception ex)
        {
            LogManager.LogSilentError(ex);
            return null;
        }
    }

    /// <summary>
    /// One timer for the whole process. GetAccessRequests starts it on first use, and RefreshCache
    /// stops it while refreshing and starts it again at the end.
    /// </summary>
    private static readonly System.Timers.Timer refreshTimer = new System.Timers.Timer();

    /// <summary>
    /// Returns the cached requests that the current user made or may approve, limited to entries
    /// the engine can find. With refreshCache it reloads first, and a failed reload yields an empty
    /// array instead of stale data.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity[] GetAccessRequests(bool refreshCache = false, bool refreshHubCache = false, bool skipLinks = false, ConnectionEngine? engine = null, bool allVaults = false)
	{
		engine ??= EngineCurrencyManager.DataSourceEngine;

		// The interval comes from the first engine that starts the timer; later calls do not
		// change it while the timer runs.
		if (!refreshTimer.Enabled)
        {
            refreshTimer.Interval = engine.DataSource.AccessRequestAutoRefreshInterval;
            // Removing the handler before adding it keeps a single subscription even if this block
            // runs again after the timer was stopped.
            refreshTimer.Elapsed -= RefreshTimerOnTick;
            refreshTimer.Elapsed += RefreshTimerOnTick;
            refreshTimer.Start();
        }
        
        if (refreshCache && !RefreshCache(refreshHubCache, engine))
        {
            return Array.Empty<Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity>();
        }

        var requests = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity>();

        // Before the first refresh there is nothing to filter.
        if (AccessRequestsCache == null)
        {
            return requests.ToArray();
        }

        foreach (var request in AccessRequestsCache)
        {
            // Requests with a ParentID are per-linked-entry children created with a main request,
            // as in GrantTemporaryAccess; skipLinks hides them.
            if (skipLinks && !string.IsNullOrEmpty(request.ParentID))
            {
	            continue;
	        }

	        // Requests for entries this engine cannot find, such as ones in another vault or
	        // without view rights, are dropped.
	        var connection = engine.FindConnection(request.ConnectionID);
            if (connection == null)
            {
	            continue;
	        }

	        if (IsRequestedByCurrentUser(request, engine.DataSource) || IsRequestedToCurrentUserRole(request, connection, engine))
            {
                requests.Add(request);
            }
        }

        return requests.ToArray();
    }

	/// <summary>
	/// Active requests of one user on one entry, checked at server time. This overload refreshes
	/// the cache by default.
	/// </summary>
	public static Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity[] GetActiveAccessRequests(System.Guid connectionID, System.Guid? userID, bool refreshCache = true, bool refreshHubCache = false, ConnectionEngine? engine = null)
    {
	    // A null user returns an empty array before any refresh happens.
	    if (userID is null)
	    {
		    return Array.Empty<Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity>();
	    }

	    engine ??= EngineCurrencyManager.DataSourceEngine;

        return GetAccessRequests(refreshCache, refreshHubCache, engine: engine).Where(r =>
        {
            return r.ConnectionID.ToGuid() == connectionID && r.RequestedUserID.ToGuid() == userID && r.IsActive(ServerTime(engine.DataSource));
        }).ToArray();
    }

    /// <summary>
    /// Maps a span to the largest duration step it reaches. Example: 2 days is at least 1 day but
    /// under 3, so Day; 10 days gives Week; 45 minutes and anything shorter, including zero or
    /// negative spans, give Minute30.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength GetEnumValueTimeSpan(System.TimeSpan timeSpan)
    {
        if (timeSpan >= System.TimeSpan.FromDays(7))
        {
	        return Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Week;
	    }
        else if (timeSpan >= System.TimeSpan.FromDays(3))
        {
	        return Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Days3;
	    }
        else if (timeSpan >= System.TimeSpan.FromDays(1))
        {
	        return Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Day;
	    }
        else if (timeSpan >= System.TimeSpan.FromHours(3))
        {
	        return Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.H3;
	    }
        else if (timeSpan >= System.TimeSpan.FromHours(1))
        {
	        return Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Hour;
	    }
	    else
	    {
		    return Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Minute30;
	    }
    }

    /// <summary>
    /// The requested entry with its linked entries; for a group or the root, also every entry under it
    /// with theirs. LinkedConnections gathers all of them once.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntryStructure GenerateEntryStructure(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection)
    {
        // Owner pairs the requested entry with all entries it links to, directly or through
        // further links.
        var structure = new Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntryStructure { Owner = (connection, GetLinkedConnections(connection, engine)) };
        if (ConnectionDefinitionManager.IsGroupType(connection) || ConnectionDefinitionManager.IsRootType(connection))
        {
            // For the root the empty group path selects entries from the top down; for a group its
            // own Group path is used. The group entry itself is excluded by ID.
            structure.ConnectionsInGroup = engine.FindConnectionsInGroup(ConnectionDefinitionManager.IsRootType(connection) ? string.Empty : connection.Group)
                .Where(c => c.ID != connection.ID)
                .Select(c => (c, GetLinkedConnections(c, engine)))
                .ToArray();
        }

        // Example: the owner links to B and C, and an entry in the group links to C and D, so
        // LinkedConnections holds B, C and D once each.
        structure.LinkedConnections = structure.Owner.Item2.Concat(structure.ConnectionsInGroup.SelectMany(c => c.Item2)).DistinctBy(c => c.ID).ToArray();
        return structure;
    }

    /// <summary>
    /// Public entry point for the recursive lookup. It starts a fresh visited set and removes the
    /// starting entry in case a link chain leads back to it.
    /// </summary>
    public static Daldevel.RemoteDesktopManager.Business.Connection[] GetLinkedConnections(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine engine)
    {
        return GetLinkedConnections(connection, engine, new HashSet<System.Guid>()).Where(c => c.ID != connection?.ID).ToArray();
    }

    /// <summary>
    /// Collects every entry reached through credential, private key, VPN, VPN credential, host and
    /// OTP links, then repeats for each of those. visited is shared across the whole recursion.
    /// </summary>
    private static Daldevel.RemoteDesktopManager.Business.Connection[] GetLinkedConnections(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine engine, HashSet<System.Guid> visited)
    {
	    // visited.Add returns false for an entry seen before, which ends recursion on cycles.
	    // Example: A uses credential B and B uses VPN A; the second visit to A returns empty.
	    if (connection == null || !visited.Add(connection.ID))
	    {
		    return Array.Empty<Daldevel.RemoteDesktopManager.Business.Connection>();
	    }

	    // The inherited groups are read once and passed to each inheritance lookup below.
	    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, engine: engine);

        // Each lookup may return null; the nulls are removed after the OTP step.
        var allLinkedConnections = new List<Daldevel.RemoteDesktopManager.Business.Connection?>() 
        { 
	        CredentialTypeManager.GetInheritedCredentialConnection(connection, groups, engine: engine),
	        engine.FindConnection(connection.PrivateKeyConnectionID), 
	        VPNManager.GetInheritedVPNConnection(connection, groups, engine),
	        VPNManager.GetInheritedVPNCredentialConnection(connection, groups, engine), 
	        HostTypeManager.GetInheritedHostConnection(connection)
        };

        // OTP either names a specific entry or is inherited from groups; other source modes add
        // nothing.
        switch (connection.OTP.SourceMode)
        {
            case CredentialSourceMode.SpecificConnection:
                allLinkedConnections.Add(engine.FindConnection(connection.OTP.ConnectionID));
                break;
            case CredentialSourceMode.InheritGroup:
                var linkedConnection = OtpHelper.GetInheritedOTPConnection(connection, false, groups, engine);

                // When the OTP entry found by inheritance is not the entry itself, its own OTP
                // source is followed one step: a specific entry or its credential entry is added.
                if (linkedConnection is not null && linkedConnection.ID != connection.ID)
                {
                    switch (linkedConnection.OTP.SourceMode)
                    { 
                        case CredentialSourceMode.SpecificConnection:
                            allLinkedConnections.Add(engine.FindConnection(linkedConnection.OTP.ConnectionID));
                            break;
                        case CredentialSourceMode.Credential:
                            allLinkedConnections.Add(CredentialTypeManager.GetInheritedCredentialConnection(linkedConnection, engine: engine));
                            break;
                    }
                }
                    
                break;
        }

        allLinkedConnections = ArrayUtils.FilterOutNull(allLinkedConnections).ToList();

        // The loop walks a snapshot copy because AddRange grows allLinkedConnections while it is
        // being iterated.
        foreach (var linkedConnection in allLinkedConnections.ToList().DistinctBy(c => c.ID))
        {
            allLinkedConnections.AddRange(GetLinkedConnections(linkedConnection, engine, visited));
        }

        // Recursion can add the same entry through several paths, so duplicates are removed by ID.
        return allLinkedConnections.DistinctBy(c => c.ID).ToArray();
    }

	/// <summary>
	/// Resolves who may approve requests for an entry. A null entry or an engine without a root
	/// entry gives All.
	/// </summary>
	public static Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer GetTemporaryAccessAuthorizer(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine engine)
	{
		if (connection == null || !engine.HasRootConnection)
		{
			return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All;
		}

		// Settings of a legacy child entry are read from its parent.
		if (connection.IsChildLegacy && connection.ParentLegacy != null)
		{
			connection = connection.ParentLegacy;
		}

		switch (connection.Security.TemporaryAccessAuthorizer)
		{
			case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All:
				return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All;
			case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.CustomRoles:
				return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.CustomRoles;
			// RootConnection takes the root entry's setting. If the root itself says
			// RootConnection, the result is All to avoid pointing back to itself.
			case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.RootConnection:
			{
				if (engine.RootConnection.Security.TemporaryAccessAuthorizer != Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.RootConnection)
				{
					return engine.RootConnection.Security.TemporaryAccessAuthorizer;
				}
				else
				{
					return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All;
				}
			}
			case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.Inherit:
			{
				var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, engine: engine);
				// Groups are scanned from the last array element to the first. The first group set
				// to All or CustomRoles decides, and groups set to RootConnection or Inherit are
				// skipped.
				for (var i = groups.Length - 1; i > -1; i--)
				{
					var group = groups[i];
					if (group != null)
					{
						switch (group.Security.TemporaryAccessAuthorizer)
						{
							case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.RootConnection:
							case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.Inherit:
								continue;
							case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All:
								return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All;
							case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.CustomRoles:
								return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.CustomRoles;
						}
					}
				}

				break;
			}
		}

		// Reached when Inherit finds no deciding group, or when the setting matches no case above.
		return Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All;
	}

	/// <summary>
	/// Returns the user or role IDs allowed to approve for an entry. An empty array means no custom
	/// list, either because the setting is All or because nothing resolved; callers then find no
	/// match unless the user is an administrator or vault owner.
	/// </summary>
	public static string[] GetTemporaryAccessCustomAuthorizers(Daldevel.RemoteDesktopManager.Business.Connection? connection, Daldevel.RemoteDesktopManager.Business.Connection[]? linkedConnections = null, ConnectionEngine? engine = null)
    {
        engine ??= EngineCurrencyManager.DataSourceEngine;

        // The root check here uses RootConnectionManager instead of the engine.
        if (connection == null || !RootConnectionManager.HasRootConnection)
		{
			return Array.Empty<string>();
		}

        // On a hub the data source computes authorizers from the entry and its linked entries; a
        // null list is passed as empty.
        if (engine.DataSource.IsHub)
        {
            return engine.DataSource.Security.GetConnectionTemporaryAccessAuthorizers(connection, linkedConnections ?? Array.Empty<Daldevel.RemoteDesktopManager.Business.Connection>());
        }

        if (connection.IsChildLegacy && connection.ParentLegacy != null)
        {
            connection = connection.ParentLegacy;
        }

        switch (connection.Security.TemporaryAccessAuthorizer)
        {
            case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All:
                return Array.Empty<string>();
			case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.CustomRoles:
                return connection.Security.TemporaryAccessAuthorizerIDs;
            case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.RootConnection:
                // Unlike GetTemporaryAccessAuthorizer, this case returns the root's ID list
                // without checking the root's own setting.
                return engine.RootConnection.Security.TemporaryAccessAuthorizerIDs;
            case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.Inherit:
            {
                var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, engine: engine);
                
                // Same scan order and skip rules as in GetTemporaryAccessAuthorizer; the first
                // CustomRoles group supplies its IDs.
                for (var i = groups.Length - 1; i > -1; i--)
                {
	                var group = groups[i];
	                if (group != null)
                    {
                        switch (group.Security.TemporaryAccessAuthorizer)
                        {
                            case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.RootConnection:
                            case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.Inherit:
                                continue;
							case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.All:
                                return Array.Empty<string>();
							case Daldevel.RemoteDesktopManager.TemporaryAccessAuthorizer.CustomRoles:
                                return group.Security.TemporaryAccessAuthorizerIDs;
                        }
                    }
                }

                break;
            }
		}

		return Array.Empty<string>();
	}

	/// <summary>
	/// Resolves whether temporary access is offered for an entry. A null entry or an engine without
	/// a root entry gives Disabled.
	/// </summary>
	public static Daldevel.RemoteDesktopManager.TemporaryAccessMode GetTemporaryAccessMode(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine engine)
	{
		if (connection == null || !engine.HasRootConnection)
		{
			return Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled;
		}

		if (connection.IsChildLegacy && connection.ParentLegacy != null)
		{
			connection = connection.ParentLegacy;
		}

		switch (connection.Security.TemporaryAccessMode)
		{
			case Daldevel.RemoteDesktopManager.TemporaryAccessMode.RetrieveCredentials:
				return Daldevel.RemoteDesktopManager.TemporaryAccessMode.RetrieveCredentials;
			case Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled:
				return Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled;
			// The root's mode is used unless it also says RootConnection, which gives Disabled.
			case Daldevel.RemoteDesktopManager.TemporaryAccessMode.RootConnection:
			{
				if (engine.RootConnection.Security.TemporaryAccessMode != Daldevel.RemoteDesktopManager.TemporaryAccessMode.RootConnection)
				{
					return engine.RootConnection.Security.TemporaryAccessMode;
				}
				else
				{
					return Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled;
				}
			}
			// Scans groups from the last element to the first; the first group with
			// RetrieveCredentials or Disabled decides, and an unresolved chain ends as Disabled.
			case Daldevel.RemoteDesktopManager.TemporaryAccessMode.Inherit:
			{
				var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);
				for (var i = groups.Length - 1; i > -1; i--)
				{
					var group = groups[i];
					if (group != null)
					{
						switch (group.Security.TemporaryAccessMode)
						{
							case Daldevel.RemoteDesktopManager.TemporaryAccessMode.RootConnection:
							case Daldevel.RemoteDesktopManager.TemporaryAccessMode.Inherit:
								continue;
							case Daldevel.RemoteDesktopManager.TemporaryAccessMode.RetrieveCredentials:
								return Daldevel.RemoteDesktopManager.TemporaryAccessMode.RetrieveCredentials;
							case Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled:
								return Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled;
						}
					}
				}

				break;
			}
		}

		return Daldevel.RemoteDesktopManager.TemporaryAccessMode.Disabled;
	}

	/// <summary>
	/// Inverse of GetEnumValueTimeSpan for the six defined steps, for example Days3 gives 3 days.
	/// Any other value falls back to 30 minutes.
	/// </summary>
	public static System.TimeSpan GetTimeSpanFromEnumValue(Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength duration)
	{
		switch (duration)
		{
			case Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Minute30:
				return new System.TimeSpan(0, 0, 30, 0);
			case Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Hour:
				return new System.TimeSpan(0, 1, 0, 0);
			case Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.H3:
				return new System.TimeSpan(0, 3, 0, 0);
			case Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Day:
				return new System.TimeSpan(1, 0, 0, 0);
			case Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Days3:
				return new System.TimeSpan(3, 0, 0, 0);
			case Daldevel.RemoteDesktopManager.TemporaryAccessDurationLength.Week:
				return new System.TimeSpan(7, 0, 0, 0);
		}

		return new System.TimeSpan(0, 0, 30, 0);
	}

	/// <summary>
	/// Reads one vault access request; any error is logged and turned into null.
	/// </summary>
	public static Daldevel.RemoteDesktopManager.Business.Entities.RepositoryAccessRequestEntity? GetVaultAccessRequest(System.Guid id, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
	{
		try
		{
			return dataSource.GetVaultAccessRequest(id);
		}
		catch (System.Exception ex)
		{
			LogManager.LogSilentError(ex);
			return null;
		}
	}

	/// <summary>
	/// Grants access directly as the current user by writing requests that are already Approved:
	/// one for the entry and one per linked entry. It returns the data source's result. Cancelling
	/// the prompt throws UserCancelConnectionException instead of returning false.
	/// </summary>
	public static bool GrantTemporaryAccess(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine engine)
    {
        if (connection == null) return false;

        var linkedConnections = GetLinkedConnections(connection, engine);

        var promptResult = UIService.PromptGrantTemporaryAccess(connection, linkedConnections, engine);

        if (promptResult.Canceled) throw new Daldevel.RemoteDesktopManager.Business.UserCancelConnectionException();

        // GroupMain may hold variables; it is expanded only when a matching group entry is found,
        // otherwise the raw text is stored.
        var variableConnection = connection.GroupMain;

        if (!string.IsNullOrEmpty(variableConnection))
        {
            var connectionMain = engine.FindConnectionGroup(variableConnection);
            if (connectionMain != null)
            {
                variableConnection = VariableManager.ReplaceVariables(variableConnection, connectionMain, 0, true);
            }
        }

        var start = promptResult.StartTime;
        var end = promptResult.EndTime;
        var action = promptResult.Action;

        var permissionSet = promptResult.PermissionSet;

        // The current user is both the one the request is addressed to and the approver, and the
        // authorization window equals the requested window from the prompt.
        var request = new Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity()
        {
            ConnectionID = connection.IDString,
            AuthorizedAction = action,
            CreationDate = System.DateTime.UtcNow,
            RequestedDate = start,
            RequestedExpirationDate = end,
            RequestMessage = string.Empty,
            RequestedUserID = promptResult.User.ID.ToString(),
            RequestedUserName = string.Empty,
            RequestedLoggedUserName = promptResult.User.Display,
            RequestedToID = ConnectionManager.DataSource.Context.User.UserID.ToString(),
			Status = Daldevel.RemoteDesktopManager.AccessRequestStatus.Approved,
			AuthorizationDate = start,
            AuthorizationExpirationDate = end,
            AuthorizedUserID = ConnectionManager.DataSource.Context.User.UserID.ToString(),
            AuthorizationMessage = promptResult.Message,
            AuthorizedUserName = SecurityManager.CurrentWindowsUserName,
            AuthorizedLoggedUserName = engine.DataSource.Context.User.CurrentLoggedUserName,
            Locked = false,
            ConnectionNameResolved = connection.GetNameExpanded(),
            ConnectionGroupResolved = variableConnection,
			HubEntryPermission = promptResult.HubEntryPermission,
            AuthorizedPermissionSetID = permissionSet?.ID,
            AuthorizedPermissionSetName = permissionSet?.DisplayName
        };

        // Stays null when there are no linked entries, so the data source receives null instead of
        // an empty array.
        System.Collections.Generic.List<Business.Entities.AccessRequestEntity>? linkedConnectionsRequest = null;

        if (!linkedConnections.IsNullOrEmpty())
        {
	        foreach (var lc in linkedConnections)
	        {
		        variableConnection = lc.GroupMain;

		        if (!string.IsNullOrEmpty(variableConnection))
		        {
			        var connectionMain = engine.FindConnectionGroup(variableConnection);
			        if (connectionMain != null)
			        {
				        variableConnection = VariableManager.ReplaceVariables(variableConnection, connectionMain, 0, true);
			        }
		        }

		        linkedConnectionsRequest ??= new System.Collections.Generic.List<Business.Entities.AccessRequestEntity>();

		        // Each linked request points to the main entry through ParentID and shares its
		        // window, action and permission set; HubEntryPermission is set only on the main
		        // request.
		        linkedConnectionsRequest.Add(new Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity()
		        {
			        ConnectionID = lc.IDString,
			        ParentID = connection.IDString,
			        AuthorizedAction = action,
			        CreationDate = System.DateTime.UtcNow,
			        RequestedDate = start,
			        RequestedExpirationDate = end,
			        RequestMessage = string.Empty,
			        RequestedUserID = promptResult.User.ID.ToString(),
			        RequestedUserName = string.Empty,
			        RequestedLoggedUserName = promptResult.User.Display,
			        RequestedToID = ConnectionManager.DataSource.Context.User.UserID.ToString(),
					Status = Daldevel.RemoteDesktopManager.AccessRequestStatus.Approved,
                    AuthorizationDate = start,
                    AuthorizationExpirationDate = end,
                    AuthorizedUserID = ConnectionManager.DataSource.Context.User.UserID.ToString(),
                    AuthorizationMessage = promptResult.Message,
                    AuthorizedUserName = SecurityManager.CurrentWindowsUserName,
                    AuthorizedLoggedUserName = engine.DataSource.Context.User.CurrentLoggedUserName,
                    Locked = false,
                    ConnectionNameResolved = lc.GetNameExpanded(),
                    ConnectionGroupResolved = variableConnection,
					AuthorizedPermissionSetID = permissionSet?.ID,
					AuthorizedPermissionSetName = permissionSet?.DisplayName
		        });
            }

        }

        // The event is labeled with the action, or with a fixed label when a permission set was
        // chosen.
        AnalyticsManager.AddFeatureEvent(FeatureType.TemporaryAccess, permissionSet is null ? action.ToString() : "PermissionSet", "GrantTemporaryAccess");

        var result = engine.DataSource.GrantTemporaryAccess(request, linkedConnectionsRequest?.ToArray());

        // Logging happens only when the data source reports success, for the main request and each
        // linked one.
        if (result)
        {
            LogManager.LogTemporaryAccessRequestGranted(request, engine);

            if (linkedConnectionsRequest is not null)
            {
                foreach (var lc in linkedConnectionsRequest)
                {
                    LogManager.LogTemporaryAccessRequestGranted(lc, engine);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True only when temporary access can run on the engine now: the data source is ready, access
    /// requests are supported, the engine is online, connections are ready and the application is
    /// not locked.
    /// </summary>
    public static bool IsReady(ConnectionEngine? engine = null)
    {
        engine ??= EngineCurrencyManager.CurrentUIEngine;

		// The data source readiness checks are skipped when DataSource is null; IsSupported then
		// returns false anyway.
		if (engine.DataSource != null)
		{
			if (!engine.DataSource.IsReady || !engine.DataSource.IsAccessRequestReady)
			{
				return false;
			}
		}

        return IsSupported(engine) && !engine.IsOffline && ConnectionManager.IsReady && !LockManager.IsLocked;
    }

    /// <summary>
    /// Compares the request's RequestedUserID, parsed as a Guid, with the data source's current
    /// user ID.
    /// </summary>
    public static bool IsRequestedByCurrentUser(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
        return request.RequestedUserID.ToGuid() == dataSource.Context.User.UserID;
    }

    /// <summary>
    /// Decides whether the current user is an approver for a request. Administrators always are,
    /// and vault owners are for requests of the current vault. Otherwise the addressee ID, or the
    /// entry's resolved authorizers, must match the user or one of the user's roles.
    /// </summary>
    public static bool IsRequestedToCurrentUserRole(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, Daldevel.RemoteDesktopManager.Business.Connection? connection = null, ConnectionEngine? engine = null)
    {
        engine ??= EngineCurrencyManager.DataSourceEngine;

        if (
            engine.Context.IsAdministrator ||
            (IsRequestForCurrentVault(request, engine) && engine.IsVaultOwner)
           )
        {
            return true;
        }

        // By default the request's own addressee ID is matched against the user and the user's
        // roles.
        var requestedTos = new System.Collections.Generic.List<string>() { request.RequestedToID };

        // For a request addressed to everyone, and on a hub, the entry is needed: the given one or
        // the one the engine finds.
        if (String.Equals(request.RequestedToID, REQUESTED_TO_ALL_ID, StringComparison.OrdinalIgnoreCase) 
            || engine.DataSource.IsHub)
        {
            var cnx = connection ?? engine.FindConnection(request.ConnectionID);
            
            if (engine.DataSource.IsHub)
            {
                // On a hub the entry's aggregated hub permissions decide.
                return cnx is not null && cnx.Hub.AggregatedUserPermissions.TemporaryAccessApprover;
            }

            // Example: RequestedToID is REQUESTED_TO_ALL_ID and the entry resolves to CustomRoles
            // [R1]; a user holding R1 matches below. If the entry resolves to All, the list is
            // empty and nothing matches.
            requestedTos = GetTemporaryAccessCustomAuthorizers(cnx, null, engine).ToList();
        }

        if (requestedTos.Contains(engine.DataSource.Context.UserInfoID))
        {
            return true;
        }

        if (engine.Context.Role.UserHasRole(requestedTos.ToArray(), engine.Context.UserInfoID, engine.Context.User.CurrentLoggedUserName))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares repository IDs ignoring case, against the current UI engine when none is given.
    /// </summary>
    public static bool IsRequestForCurrentVault(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, ConnectionEngine? engine = null)
    {
        engine ??= EngineCurrencyManager.CurrentUIEngine;

        return string.Equals(request.RepositoryID, engine.RepositoryID, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gate used before approve, deny and cancel. Only a Pending request that is unlocked or locked
    /// by the same user may proceed; every refusal except null shows an error message.
    /// </summary>
    public static bool IsRequestReadyForUpdate(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity request, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
	    if (request is null)
	    {
		    return false;
	    }

	    // A lock held by this same user does not block, so the user can act on a request they
	    // locked themselves. LockedByID is compared with UserInfoID exactly, including case.
	    if (request.Locked && !string.Equals(request.LockedByID, dataSource.Context.UserInfoID))
	    {
		    UIService.ShowErrorMessage(MsgResources.ThisRequestIsCurrentlyBeingProcessedByAnotherUser);
		    return false;
	    }

	    if (request.Status != AccessRequestStatus.Pending)
	    {
		    UIService.ShowErrorMessage(string.Format(MsgResources.ThisRequestIsAlreadyX, LocalizationManager.GetEnumText(request.Status)));
		    return false;
	    }

	    return true;
    }

    /// <summary>
    /// Temporary access is not offered in global or private vaults, without a data source, with no
    /// repository selected, or when the data source lacks access request support.
    /// </summary>
    public static bool IsSupported(ConnectionEngine? engine = null)
    {
        engine ??= EngineCurrencyManager.CurrentUIEngine;

        return !engine.IsGlobal && !engine.IsPrivate && engine.DataSource != null && (!RepositoryManager.IsNoneRepositoryCurrent && engine.DataSource.IsAccessRequestSupported);
    }

    /// <summary>
    /// Whether an entry may use temporary access at all. It requires a ready engine, rejects groups
    /// and the root, allows anything on a hub, and elsewhere requires the resolved mode
    /// RetrieveCredentials.
    /// </summary>
    public static bool IsTemporaryAccessAllowed(Daldevel.RemoteDesktopManager.Business.Connection? connection, ConnectionEngine? engine = null)
	{
		engine ??= EngineCurrencyManager.DataSourceEngine;

        if (connection == null || !IsReady(engine))
        {
            return false;
        }

        if (connection.IsChildLegacy && connection.ParentLegacy != null)
        {
            connection = connection.ParentLegacy;
        }

        bool isSpecialConnection = connection.ConnectionType is ConnectionType.Group or ConnectionType.Root;

        if (isSpecialConnection)
        {
	        return false;
        }

		return engine.DataSource.IsHub || GetTemporaryAccessMode(connection, engine) == TemporaryAccessMode.RetrieveCredentials;
    }

    /// <summary>
    /// Errors are logged and swallowed, so callers go on without knowing whether the lock was set.
    /// </summary>
    public static void LockRequest(System.Guid id, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
        try
        {
            dataSource.LockAccessRequest(id);
        }
        catch (System.Exception ex)
        {
            LogManager.LogSilentError(ex);
        }
    }

    /// <summary>
    /// Reloads AccessRequestsCache and returns false only when loading throws. On a hub nothing is
    /// loaded unless refreshHubCache is set, and the method returns true without touching the
    /// timer.
    /// </summary>
    public static bool RefreshCache(bool refreshHubCache = false, ConnectionEngine? engine = null)
    {
	    engine ??= EngineCurrencyManager.DataSourceEngine;

	    if (engine.DataSource.IsHub && !refreshHubCache)
	    {
		    return true;
	    }

	    // The timer is stopped so its tick cannot start another refresh while this one runs;
	    // finally restarts it.
	    refreshTimer.Stop();

        try
        {
            // A data source that is not ready leaves existing cached requests in place and only
            // replaces a null cache with an empty one.
            if (!IsReady(engine))
            {
                AccessRequestsCache ??= Array.Empty<Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity>();
                return true;
            }

            var accessRequests = engine.DataSource.GetAccessRequests();
            // Each request is checked for expiry before caching; EnsureRequestNotExpired updates
            // the data source and swallows its own errors.
            accessRequests.ForEach(c => EnsureRequestNotExpired(c, engine.DataSource));
            AccessRequestsCache = accessRequests.OrderByDescending(x => x.RequestedDate).ToArray();

            return true;
        }
        catch (System.Exception ex)
        {
            LogManager.LogSilentErrorWithoutErrorHandling(ex);
            return false;
        }
        finally
        {
            // Runs after success, failure and the not-ready path alike, so permission changes are
            // still compared with the current cache.
            var changedPermissions = GetChangedPermissions(engine);

            // If any changed right is None, all connections are reloaded. Otherwise any other
            // change only refreshes the view. Both run through ThreadManager.Invoke.
            if (changedPermissions.Any(p => p == Daldevel.RemoteDesktopManager.SecurityRoleRight.None))
            {
                ThreadManager.Invoke(() =>
                {
                    ActionManager.RefreshConnections(true, false, true, engine: engine);
                }, false);
            }
            else if (!changedPermissions.IsNullOrEmpty())
            {
                ThreadManager.Invoke(UIManager.RefreshView, false);
            }

            refreshTimer.Start();
        }
    }

    /// <summary>
    /// Only requests of the current user for this entry and action are considered.
    /// </summary>
    public static bool RequestPreviouslyDenied(System.Guid connectionID, Daldevel.RemoteDesktopManager.AccessRequestAction action, ConnectionEngine engine)
    {
        // Only the latest matching request by CreationDate decides. An older denial followed
        // by a newer request does not count.
        var request = GetAccessRequests(engine: engine)
            .Where(request => request.RequestedUserID.ToGuid() == engine.DataSource.Context.User.UserID
                && request.ConnectionID.ToGuid() == connectionID && request.RequestedAction == action)
            .MaxBy(r => r.CreationDate);

        // MaxBy returns null when nothing matches, which counts as not denied.
        return request is not null && request.Status == AccessRequestStatus.Denied;
    }

    /// <summary>
    /// True when the current user already has a Pending request for this entry and action.
    /// </summary>
    public static bool RequestWaitingForApproval(System.Guid connectionID, Daldevel.RemoteDesktopManager.AccessRequestAction action, ConnectionEngine engine)
    {
        return GetAccessRequests(engine: engine).Any(request => request.RequestedUserID.ToGuid() == engine.DataSource.Context.User.UserID
                && request.ConnectionID.ToGuid() == connectionID && request.RequestedAction == action && request.Status == AccessRequestStatus.Pending);
    }

    /// <summary>
    /// After confirmation, sets each request to Expired and logs it. The wording depends on
    /// revokingSelf. On an exception the remaining requests are skipped, earlier ones stay expired,
    /// and false is returned.
    /// </summary>
    public static bool RevokeTemporaryAccess(Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity[] requests, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource, bool revokingSelf = true)
    {
	    if (!UIService.ShowConfirmationMessage(revokingSelf ? MsgResources.AreYouSureYouWantToRevokeYourTemporaryAccessRightToThisEntry : MsgResources.AreYouSureYouWantToRevokeThisTemporaryAccess))
        {
	        return false;
	    }

	    try
        {
            requests.ForEach(r =>
            {
                dataSource.UpdateAccessRequestStatus(r.ID.ToGuid(), AccessRequestStatus.Expired);
                LogManager.LogTemporaryAccessRequestRevoked(r, dataSource);
            });
        }
        catch (System.Exception ex)
        {
            UIService.ShowErrorMessage(revokingSelf ? MsgResources.AnErrorOccuredWhileRevokingYourRightsToThisEntry : MsgResources.AnErrorOccuredWhileRevokingTheTemporaryAccess);
            LogManager.LogSilentError(ex);
            return false;
        }

        UIService.ShowMessage(revokingSelf ? MsgResources.YourTemporaryAccessRightHasBeenRevoked : MsgResources.TheTemporaryAccessRightHasBeenRevoked);

		// The cache is reloaded afterwards, including on a hub, so the revoked rights disappear
		// from the view.
		RefreshCache(dataSource.IsHub);

		return true;
    }

    /// <summary>
    /// Runs when the user lacks a right: it warns if a request is already pending, and otherwise
    /// offers to send one, with a different question when the latest request was denied.
    /// </summary>
    public static void StartRequestProcedure(System.Guid connectionID, Daldevel.RemoteDesktopManager.AccessRequestAction action, ConnectionEngine engine)
	{
		if (RequestWaitingForApproval(connectionID, action, engine))
		{
			UIService.ShowWarningMessage(MsgResources.ARequestForThisActionIsCurrentlyWaitingForApproval);
			return;
		}

		if (RequestPreviouslyDenied(connectionID, action, engine))
		{
			if (UIService.ShowYesNoQuestionMessage(MsgResources.ARequestForThisActionWasPreviouslyDeniedDoYouWantToSendAnotherRequest) == System.Windows.Forms.DialogResult.Yes)
			{
				CreateRequest(connectionID, action, engine, readOnlyPermission: true);
			}
		}
		else
		{
			if (UIService.ShowYesNoQuestionMessage(MsgResources.YouDoNotHaveTheRightsToPerformThisActionWouldYouLikeToSendARequestToGetTemporaryAccess) == System.Windows.Forms.DialogResult.Yes)
			{
				CreateRequest(connectionID, action, engine, readOnlyPermission: true);
			}
		}
	}

	public static void UnlockRequest(System.Guid id, Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
    {
        try
        {
            dataSource.UnlockAccessRequest(id);
        }
        catch (System.Exception ex)
        {
            LogManager.LogSilentError(ex);
        }
    }

	/// <summary>
	/// Returns Approved when an active request gives the right, RequestPending when a request
	/// procedure was started, and NotAvailable in every other case.
	/// </summary>
	public static Daldevel.RemoteDesktopManager.TemporaryAccessResult ValidateTemporaryAccess(Daldevel.RemoteDesktopManager.Business.Connection? connection, Daldevel.RemoteDesktopManager.SecurityRoleRight right, bool showPrompt = true, bool refreshCache = false, bool refreshHubCache = false, ConnectionEngine? engine = null)
    {
	    engine ??= EngineCurrencyManager.EngineOrDefault(connection);

	    if (connection == null || !IsReady(engine))
        {
            return Daldevel.RemoteDesktopManager.TemporaryAccessResult.NotAvailable;
        }

        // A legacy child is checked as its parent, so its requests are looked up by the parent's
        // ID.
        if (connection.IsChildLegacy && connection.ParentLegacy != null)
        {
            connection = connection.ParentLegacy;
        }

        if (!IsTemporaryAccessAllowed(connection, engine))
        {
            return Daldevel.RemoteDesktopManager.TemporaryAccessResult.NotAvailable;
        }

        // The refresh here passes no engine, so RefreshCache uses the data source engine.
        if (refreshCache)
        {
            RefreshCache(refreshHubCache);
        }
        
        if (CheckForAccessApproved(connection.ID, right, engine))
        {
            return Daldevel.RemoteDesktopManager.TemporaryAccessResult.Approved;
        }
        else
        {
            if (!showPrompt)
            {
                return Daldevel.RemoteDesktopManager.TemporaryAccessResult.NotAvailable;
            }

            // Only Edit and Delete can be requested through this path; any other right gives
            // NotAvailable even when prompting is allowed.
            var action = right switch 
            { 
                SecurityRoleRight.Edit => Daldevel.RemoteDesktopManager.AccessRequestAction.Edit,
                SecurityRoleRight.Delete => Daldevel.RemoteDesktopManager.AccessRequestAction.Delete,
                _ => Daldevel.RemoteDesktopManager.AccessRequestAction.Other
            };

            if (action == Daldevel.RemoteDesktopManager.AccessRequestAction.Other)
            {
                return Daldevel.RemoteDesktopManager.TemporaryAccessResult.NotAvailable;
            }
            else
            {
                StartRequestProcedure(connection.ID, action, engine);

                // Returned once the procedure has run, whether or not the user chose to send a
                // request.
                return Daldevel.RemoteDesktopManager.TemporaryAccessResult.RequestPending;
            }
        }
    }

    /// <summary>
    /// Builds the current user's active rights per entry from the cache, compares them with
    /// engine.Security.TemporaryAccessPermissionCache in both directions, stores the new map, and
    /// returns every right gained or lost. Example: old {X: [Edit]} and new {X: [Edit, Delete]}
    /// give [Delete]; when that access expires, the next call gives [Edit, Delete].
    /// </summary>
    private static Daldevel.RemoteDesktopManager.SecurityRoleRight[] GetChangedPermissions(ConnectionEngine engine)
    {
        var currentPermissions = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<Daldevel.RemoteDesktopManager.SecurityRoleRight>>();

        // RequestedUserID is compared with UserInfoID as a string, and only requests active at
        // server time count.
        foreach (var request in (AccessRequestsCache ?? Array.Empty<Daldevel.RemoteDesktopManager.Business.Entities.AccessRequestEntity>()).Where(r => r.RequestedUserID != null && r.RequestedUserID.Equals(engine.DataSource.Context.UserInfoID) && r.IsActive(ServerTime(engine.DataSource))))
        {
            if (!currentPermissions.ContainsKey(request.ConnectionID.ToGuid()))
            {
                currentPermissions[request.ConnectionID.ToGuid()] = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.SecurityRoleRight>();
            }

            // An action outside these three cases still leaves an empty list for the entry, so the
            // entry counts as known with no rights.
            switch (request.ResolvedAction)
            {
                case Daldevel.RemoteDesktopManager.AccessRequestAction.Delete:
                    currentPermissions[request.ConnectionID.ToGuid()].Add(Daldevel.RemoteDesktopManager.SecurityRoleRight.Delete);
                    break;
                case Daldevel.RemoteDesktopManager.AccessRequestAction.Edit:
                    currentPermissions[request.ConnectionID.ToGuid()].Add(Daldevel.RemoteDesktopManager.SecurityRoleRight.Edit);
                    break;
                case Daldevel.RemoteDesktopManager.AccessRequestAction.Other:
                    currentPermissions[request.ConnectionID.ToGuid()].AddRange(PermissionSetManager.Get(request.AuthorizedPermissionSetID, engine.DataSourceSettings, request.PermissionSet)?.Permissions ?? Array.Empty<SecurityRoleRight>());
                    break;
            }

            // Duplicates are removed so two requests granting the same right count once.
            currentPermissions[request.ConnectionID.ToGuid()] = currentPermissions[request.ConnectionID.ToGuid()].Distinct().ToList();
        }

        var changedPermissions = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.SecurityRoleRight>();

        // Rights present now but missing from the previous map count as changed.
        foreach (var item in currentPermissions)
        {
            if (!engine.Security.TemporaryAccessPermissionCache.TryGetValue(item.Key, out var list))
            {
                changedPermissions.AddRange(item.Value);
            }
            else
            {
                changedPermissions.AddRange(item.Value.Except(list));
            }
        }

        // Rights in the previous map but no longer present count as changed too.
        foreach (var item in engine.Security.TemporaryAccessPermissionCache)
        {
            if (!currentPermissions.TryGetValue(item.Key, out var list))
            {
                changedPermissions.AddRange(item.Value);
            }
            else
            {
                changedPermissions.AddRange(item.Value.Except(list));
            }
        }

        // The new map replaces the old one, so the next call compares against this state.
        engine.Security.TemporaryAccessPermissionCache = currentPermissions;

        return changedPermissions.ToArray();
    }

    /// <summary>
    /// On each tick the default engine's cache is reloaded, unless the current data source does not
    /// support auto refresh; hub sources are skipped by RefreshCache.
    /// </summary>
    private static void RefreshTimerOnTick(object? sender, System.EventArgs eventArgs)
    {
        if (!ConnectionManager.DataSource.IsAccessRequestAutoRefreshSupported) return;

        RefreshCache(false, null);
    }

    private static System.Guid? UserID => ConnectionManager.DataSource.Context.User.UserID;
    private static string UserInfoID => ConnectionManager.DataSource.Context.UserInfoID;

	/// <summary>
	/// ServerTime reads through this single cache, so the value is shared static state for every
	/// data source.
	/// </summary>
	private static readonly Daldevel.RemoteDesktopManager.Business.TimedCache<System.DateTime> serverTimeCache = new(3000, false);
}

/*
 * Turns the entries a concrete synchronizer produces into a set of sync actions: new, deleted,
 * expired, moved, updated and item-ID-added connections. Sync runs the steps in a fixed order:
 * validate parameters, check templates, call CreateConnections, then pass the output to
 * GetSyncResults and hand the arrays to the result. GetSyncResults matches resolved clones
 * (variables applied through Context) in two directions. Connections this source created earlier
 * are checked against the new entries to find mismatches, and the new entries are checked against
 * every connection to find existing matches. All matching goes through AlreadyExists. The static
 * Set* helpers write one value into a connection, either through the reflected property that a
 * SyncField maps to or into a default property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using OTPInfo = Daldevel.RemoteDesktopManager.Business.OTPInfo;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// Subclasses supply CreateConnections and may override the virtual hooks, which run at fixed
/// points of GetSyncResults and AlreadyExists.
/// </summary>
public abstract class SynchronizerBase : ISynchronizer
{
	/// <summary>
	/// All lookups, logging, dialogs and variable resolution go through this context. Only
	/// CreatePhysicalGroupConnections tolerates it being null.
	/// </summary>
	public ISynchronizerExecutionContext Context { get; init; }

	/// <summary>
	/// When true, GetSyncResults drops non-group entries that have no item ID, can switch matching
	/// to ID mode, and updates the matched existing connections.
	/// </summary>
	public virtual bool SupportIDMatching => false;

	public virtual bool SupportTemplateGroup => false;

	/// <summary>
	/// Descriptor defaults that GetFieldsToSynchronize overlays with the user's field settings. The
	/// set and the order of the merged fields come from this array, so an empty array yields no
	/// fields at all.
	/// </summary>
	public virtual SyncField[] FieldsToSynchronize { get; } = [];

	public SyncConnectionType SyncConnectionType { get; set; }

	/// <summary>
	/// Prefix of every debug line, which LogDebug formats as "{DebugHeader}.{method}::{message}".
	/// </summary>
	protected virtual string DebugHeader => GetType().Name;

	protected SynchronizerBase(ISynchronizerExecutionContext Context, SyncConnectionType syncConnectionType)
	{
		this.Context = Context;
		SyncConnectionType = syncConnectionType;
	}

	/// <summary>
	/// A null value gives the enum's default. Any boxed value that is neither this enum nor its
	/// underlying integer type makes the unboxing cast throw InvalidCastException.
	/// </summary>
	public static SyncConnectionType ToSyncConnectionType(object connectionTypeValue)
		=> connectionTypeValue is null ? default : (SyncConnectionType)connectionTypeValue;

	/// <summary>
	/// Returns the produced entries and an error flag. Sync stops and returns false when the flag
	/// is true.
	/// </summary>
	public abstract (Connection[], bool) CreateConnections(Connection syncConnection);

	/// <summary>
	/// Last check in the name-based path of AlreadyExists. The default of true adds no extra
	/// condition.
	/// </summary>
	public virtual bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection) => true;

	/// <summary>
	/// Builds the group entries needed for the folders of the given connections. Each group path is
	/// walked prefix by prefix: if it splits into "Servers" and "Web", the code looks up "Servers"
	/// and then "Servers\Web". A missing group is created with the last segment as its Name and is
	/// stamped with the sync connection's ID as its creation source. A null sync connection gives
	/// an empty list.
	/// </summary>
	public virtual List<Connection> CreatePhysicalGroupConnections(Connection syncConnection, List<Connection> connections)
	{
		if (syncConnection is null)
		{
			return new();
		}

		var result = new List<Connection>();

		foreach (var c in connections)
		{
			foreach (var g in c.Groups)
			{
				var parentGroup = string.Empty;

				foreach (var f in SplitGroupPath(g))
				{
					// Builds the cumulative path with a backslash, so the lookup always uses the
					// full path from the root, not the bare segment.
					parentGroup = string.IsNullOrEmpty(parentGroup) ? f : parentGroup + "\\" + f;

					// With no Context both the lookup and the creation are skipped, so nothing is
					// added for this segment.
					var groupConnection = Context?.FindConnectionGroup(parentGroup);

					if (groupConnection is null && Context != null)
					{
						groupConnection = Context.CreateGroupConnection(parentGroup);
						groupConnection.Name = f;
						groupConnection.CreationSource = syncConnection.IDString;
					}

					// Removes duplicates by Group and Name, so a folder shared by several
					// connections, or reached through several paths, appears only once in the
					// result.
					if (groupConnection is not null && !result.Any(c => (c.Group == groupConnection.Group && c.Name == groupConnection.Name)))
					{
						result.Add(groupConnection);
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Hook run right after each mismatched entry is added to the result list. An override may
	/// append related entries to that same list.
	/// </summary>
	public virtual void ExecuteAfterMismatchAction(Connection syncConnection, (Connection Source, Connection Destination) connectionFromCreationSource, List<Connection> result)
	{
	}

	/// <summary>
	/// The first list holds pairs for the connections this source created earlier, and the second
	/// holds pairs for the freshly produced entries. Each earlier connection with no match among
	/// the new entries is returned for deletion. If either list is empty nothing is returned, so an
	/// empty sync output deletes nothing. The list of groups deleted for non-critical changes is
	/// not read here.
	/// </summary>
	public virtual Connection[] GetConnectionsToDelete(Connection syncConnection, List<(Connection c, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, List<(Connection, Connection)> groupConnectionsDeletedForNonCriticalChange, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
	{
		if (syncConnection is null || connectionsFromCreationSource.IsNullOrEmpty() || createdConnections.IsNullOrEmpty())
		{
			return [];
		}

		LogDebug("Sync", "Getting connections to delete");

		var result = new List<Connection>();

		foreach (var connectionToCheck in connectionsFromCreationSource)
		{
			// Only the match flag is used. A connection that IgnoreConnection accepts counts as a
			// match and is therefore kept.
			var existence = AlreadyExists(syncConnection, connectionToCheck, createdConnections, isIDMatchingMode, fieldsToSynchronize);

			if (!existence.Item1)
			{
				LogDebug("Sync", "Deleting connection due to no match: " + connectionToCheck.c.Name);
				result.Add(connectionToCheck.c);
				ExecuteAfterMismatchAction(syncConnection, connectionToCheck, result);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Uses the same mismatch test as GetConnectionsToDelete, but the caller places the results in
	/// MovedConnections instead.
	/// </summary>
	public virtual Connection[] GetConnectionsToMove(Connection syncConnection, List<(Connection c, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
	{
		if (syncConnection is null || connectionsFromCreationSource.IsNullOrEmpty() || createdConnections.IsNullOrEmpty())
		{
			return [];
		}

		LogDebug("Sync", "Getting connections to move");

		var result = new List<Connection>();

		foreach (var connectionToCheck in connectionsFromCreationSource)
		{
			var existence = AlreadyExists(syncConnection, connectionToCheck, createdConnections, isIDMatchingMode, fieldsToSynchronize);

			if (!existence.Item1)
			{
				LogDebug("Sync", "Moving connection due to no match: " + connectionToCheck.c.Name);
				result.Add(connectionToCheck.c);
				ExecuteAfterMismatchAction(syncConnection, connectionToCheck, result);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Main classification pass. It resolves both sides, applies either the always-delete rule or
	/// the configured mismatch action to the connections created earlier, then decides for each
	/// produced entry whether it is new, updates an existing connection, or needs the user to
	/// decide through the matching dialog.
	/// </summary>
	public virtual SyncActionsResults GetSyncResults(Connection connection, Connection[] connectionsFromSynchronizer)
	{
		LogDebug("Sync", "Getting connections to delete");

		var syncConnections = new List<(Connection, Connection)>();

		// Each pair holds the original entry and a deep clone with variables applied. Matching
		// compares the clones, while the results carry the originals.
		foreach (var c in connectionsFromSynchronizer)
		{
			// In ID-matching synchronizers a non-group entry without an item ID could never be
			// matched by ID, so it is dropped before any matching.
			if (SupportIDMatching && string.IsNullOrEmpty(c.SynchronizedItemID) && c.ConnectionType != ConnectionType.Group)
			{
				LogDebug(nameof(GetSyncResults), $"Skipping entry \"{c.Name}\" because of no item ID found");
				continue;
			}

			syncConnections.Add((c, Context.ApplyVariables(c.Clone(true))));
		}

		// Active Directory syncs read their field settings from ADFields, and other syncs read
		// them from Fields. The result is then overlaid on the descriptor defaults.
		var fieldsToSynchronize = GetFieldsToSynchronize(GetFields(connection));

		bool hasSyncIDInConnections = false;

		var createdConnections = new List<(Connection, Connection)>();

		// Connections whose creation source is this sync connection's ID. If any of them carries
		// an item ID, ID matching is switched on for the rest of this run.
		foreach (var c in Context.GetConnectionsFromCreationSource(connection.IDString))
		{
			createdConnections.Add((c, Context.ApplyVariables(c.Clone(true))));

			if (SupportIDMatching && !hasSyncIDInConnections && !string.IsNullOrEmpty(c.SynchronizedItemID))
			{
				hasSyncIDInConnections = true;
			}
		}

		var deletedConnections = new List<Connection>();
		var expiredConnections = new List<Connection>();
		var movedConnections = new List<Connection>();
		var updatedConnections = new List<Connection>();
		var addedItemIDConnections = new List<Connection>();

		var groupConnectionsDeletedForNonCriticalChange = new List<(Connection, Connection)>();

		// Always-delete marks every connection created earlier for deletion. Later in the method
		// it also sends every produced entry to the new list, because the existing-match branch
		// checks the same flag.
		if (connection.Sync.AlwaysDeleteEntriesOnSync)
		{
			LogDebug(nameof(GetSyncResults), $"AlwaysDelete: Getting connections to delete");

			foreach (var c in createdConnections)
			{
				LogDebug(nameof(GetSyncResults), $"Deleting connection: " + c.Item1.Name);
				deletedConnections.Add(c.Item1);
			}
		}
		else
		{
			switch (connection.Sync.EntryMismatchAction)
			{
				case SyncActionEntryMismatch.Nothing:
					break;

				case SyncActionEntryMismatch.Delete:
					deletedConnections.AddRange(GetConnectionsToDelete(connection, createdConnections, syncConnections, groupConnectionsDeletedForNonCriticalChange, hasSyncIDInConnections, fieldsToSynchronize));
					break;

				case SyncActionEntryMismatch.MoveToSyncGroup:
					movedConnections.AddRange(GetConnectionsToMove(connection, createdConnections, syncConnections, hasSyncIDInConnections, fieldsToSynchronize));
					break;

				case SyncActionEntryMismatch.MakeExpired:
					expiredConnections.AddRange(GetConnectionsToExpire(connection, createdConnections, syncConnections, hasSyncIDInConnections, fieldsToSynchronize));
					break;
			}
		}

		// Hook that runs after the mismatch lists are filled and before new entries are resolved,
		// so an override can still change those lists.
		UpdateNonCriticalFieldsOnMismatch(connection, createdConnections, syncConnections, deletedConnections, expiredConnections, movedConnections, updatedConnections, fieldsToSynchronize);

		var newConnections = new List<Connection>();

		using (DebugStopwatchManager.Create(DebugHeader + "::Full Variable Resolving")) // Add stats on variables
		{
			// When synchronizing, we want to take in consideration all connection, even if we can't see them
			var fullConnections = new List<(Connection, Connection)>();

			// Every connection is resolved, not only those from this source, so an entry is not
			// re-created when an equivalent connection already exists anywhere.
			foreach (var c in Context.GetAllConnections())
			{
				fullConnections.Add((c, Context.ApplyVariables(c.Clone(true))));
			}

			var matchingConnections = new List<(Connection, Connection)>();

			{
				foreach (var connectionToCompare in syncConnections)
				{
					// When IgnoreConnection accepts an entry, this returns true with no match. The
					// entry then becomes neither new nor updated.
					var (alreadyExists, matchingConnection) = AlreadyExists(connection, connectionToCompare, fullConnections, hasSyncIDInConnections, fieldsToSynchronize);

					// For synchronizers without ID matching, a found match is simply left alone.
					// Nothing is updated or added.
					if (alreadyExists && !connection.Sync.AlwaysDeleteEntriesOnSync)
					{
						if (SupportIDMatching)
						{
							if (matchingConnection != null)
							{
								// Removes the matched connection from the candidates, so two
								// produced entries cannot both claim the same existing connection.
								fullConnections.RemoveAll(c => c.Item1.ID.Equals(matchingConnection.ID));

								// A non-group match that no sync source owns, found while not in
								// ID mode, is not adopted silently. It is collected for the
								// matching dialog instead.
								if (!hasSyncIDInConnections && string.IsNullOrEmpty(matchingConnection.CreationSource) && connectionToCompare.Item1.ConnectionType != ConnectionType.Group)
								{
									matchingConnections.Add((connectionToCompare.Item1, matchingConnection));
									continue;
								}

								// In ID mode, or for a connection that already has an owner, the
								// existing connection is updated in place and is never added as
								// new.
								UpdateMatchingConnection(connection, updatedConnections, addedItemIDConnections, connectionToCompare.Item1, matchingConnection, fieldsToSynchronize);
							}
						}
					}
					else
					{
						// Reached both when no match exists and when always-delete is on, so an
						// entry whose match is about to be deleted is re-created.
						newConnections.Add(connectionToCompare.Item1);
					}
				}

				if (!matchingConnections.IsNullOrEmpty())
				{
					var connections = matchingConnections.Select(c => new SyncMatchEntry(c.Item2)).ToList();

					// The user chooses which unowned existing connections to adopt. If the dialog
					// returns false, every candidate entry is added as new instead.
					if (Context.ShowMatchingDialog(connections, out var keptConnection))
					{
						var keptConnectionIDSet = keptConnection.Select(e => e.ConnectionId).ToHashSet();

						foreach (var (newConnection, existingConnection) in matchingConnections)
						{
							// A candidate the user did not keep is left untouched, and the
							// produced entry is created beside it.
							if (!keptConnectionIDSet.Contains(existingConnection.ID))
							{
								newConnections.Add(newConnection);
								continue;
							}

							// Adoption sets the owner and copies the item ID first. Unless the
							// produced entry has an empty ID, UpdateMatchingConnection then takes
							// its field-update path instead of only recording the ID.
							existingConnection.CreationSource = connection.IDString;
							existingConnection.SynchronizedItemID = newConnection.SynchronizedItemID;

							UpdateMatchingConnection(connection, updatedConnections, addedItemIDConnections, newConnection, existingConnection, fieldsToSynchronize);
						}
					}
					else
					{
						newConnections.AddRange(matchingConnections.Select(c => c.Item1));
					}
				}
			}
		}

		// Hook that can add or remove entries in the delete and new lists after all matching is
		// done.
		HandleDeletedGroups(connection, groupConnectionsDeletedForNonCriticalChange, syncConnections, deletedConnections, newConnections, fieldsToSynchronize);

		// Iterates over a snapshot because entries are removed inside the loop. Each check runs
		// against the list as already trimmed, so a group that was removed no longer keeps another
		// one.
		foreach (var newConnection in newConnections.ToList())
		{
			// remove groups that are not part of the synchronization
			if (newConnection.ConnectionType == ConnectionType.Group
			    && !newConnections.Any(c => c.Groups.Contains(newConnection.Group)))
			{
				// A new group entry stays only when some new connection lists that group's path
				// among its Groups.
				newConnections.Remove(newConnection);
			}
		}

		// Distinct uses Connection's own equality when it collapses repeated new entries.
		return new SyncActionsResults
		{
			FoundConnections = connectionsFromSynchronizer,
			NewConnections = newConnections.Distinct().ToArray(),
			DeletedConnections = deletedConnections.ToArray(),
			ExpiredConnections = expiredConnections.ToArray(),
			MovedConnections = movedConnections.ToArray(),
			UpdatedConnections = updatedConnections.ToArray(),
			AddedItemIDConnections = addedItemIDConnections.ToArray()
		};
	}

	/// <summary>
	/// Hook for subclasses that handle groups removed for non-critical changes. By default it does
	/// nothing.
	/// </summary>
	public virtual void HandleDeletedGroups(Connection syncConnection, List<(Connection, Connection)> groupConnectionsDeletedForNonCriticalChange, List<(Connection, Connection)> createdConnections, List<Connection> deletedConnections
		, List<Connection> connectionResult, SyncField[] fieldsToSynchronize)
	{
	}

	/// <summary>
	/// Subclasses return true to treat an entry as already present. AlreadyExists then reports a
	/// match without a counterpart.
	/// </summary>
	public virtual bool IgnoreConnection(Connection connection) => false;

	/// <summary>
	/// Returns false when parameter validation fails, when a configured template is missing, or
	/// when CreateConnections reports an error. In each of these cases the result receives no
	/// action. It returns true only after CompleteTask has been given the computed arrays.
	/// </summary>
	public bool Sync(SyncConnectionResult result, Connection connection)
	{
		LogDebug("Sync", "Enter");

		if (!ValidatePreSyncParameters(connection))
		{
			return false;
		}

		if (!ValidateConfiguredTemplates(result, connection))
		{
			return false;
		}

		var createConnectionResult = CreateConnections(connection);

		if (createConnectionResult.Item2)
		{
			return false;
		}

		var syncResults = GetSyncResults(connection, createConnectionResult.Item1);

		result.CompleteTask(new SyncConnectionAction(connection, 
			syncResults.FoundConnections, 
			syncResults.NewConnections, 
			syncResults.DeletedConnections.ToArray(),
			syncResults.ExpiredConnections.ToArray(),
			syncResults.MovedConnections.ToArray(),
			syncResults.UpdatedConnections.ToArray(),
			syncResults.AddedItemIDConnections.ToArray()
		));

		return true;
	}

	/// <summary>
	/// Hook run between mismatch handling and new-entry detection. It receives every action list so
	/// that an override can move entries between them.
	/// </summary>
	public virtual void UpdateNonCriticalFieldsOnMismatch(Connection syncConnection, List<(Connection c, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, List<Connection> deletedConnections, List<Connection> expiredConnections, List<Connection> movedConnections, List<Connection> updatedConnections, SyncField[] fieldsToSynchronize)
	{
	}

	/// <summary>
	/// Pre-check that subclasses can override. Returning false stops Sync before any entries are
	/// created.
	/// </summary>
	public virtual bool ValidatePreSyncParameters(Connection connection) => true;

	/// <summary>
	/// A match needs three things: the candidate must carry an item ID, both IDs must be equal
	/// ignoring case, and either the candidate has no creation source or both creation sources are
	/// equal ignoring case. For example, "AB12" matches "ab12" when the candidate has no owner.
	/// </summary>
	protected static bool AlreadyExistsByID(Connection connectionToCheck, Connection checkAgainstConnection)
	{
		if (connectionToCheck is null || checkAgainstConnection is null)
		{
			return false;
		}

		return !string.IsNullOrEmpty(checkAgainstConnection.SynchronizedItemID)
		       && string.Equals(connectionToCheck.SynchronizedItemID, checkAgainstConnection.SynchronizedItemID, StringComparison.OrdinalIgnoreCase)
		       && (string.IsNullOrEmpty(checkAgainstConnection.CreationSource) || string.Equals(connectionToCheck.CreationSource, checkAgainstConnection.CreationSource, StringComparison.OrdinalIgnoreCase));
	}

	protected static SyncField[] GetFields(Connection connection)
		=> connection.Sync.SyncType == SyncConnectionType.ActiveDirectory
			? connection.Sync.ADFields.Select(f => f.ToSyncField()).ToArray()
			: connection.Sync.Fields;

	/// <summary>
	/// Scans the candidates in order and returns true with the original of the first match, or
	/// false with null. Each check that fails skips to the next candidate, so every check that runs
	/// for a candidate must pass for it to match.
	/// </summary>
	protected (bool, Connection) AlreadyExists(Connection syncConnection, (Connection orgConnection, Connection resolvedConnection) connectionToCheckPair, List<(Connection orgConnection, Connection resolvedConnection)> checkAgainstList, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
	{
		var connectionToCheck = connectionToCheckPair.resolvedConnection;

		if (IgnoreConnection(connectionToCheck))
		{
			return (true, null);
		}

		var duplicateCheck = syncConnection.Sync.DuplicateCheck;

		var destinationGroup = syncConnection.Sync.DestinationGroup;

		foreach (var p in checkAgainstList)
		{
			var connectionToCheckAgainstPair = p.orgConnection;
			var connectionToCheckAgainst = p.resolvedConnection;

			// With group-scoped duplicate checks, a group candidate must lie on the same branch as
			// the destination, meaning either path starts with the other. A non-group candidate
			// needs at least one ';'-separated path that starts with the destination. With
			// destination "Servers", the group value "Servers\Web;Other" passes and "Other" is
			// skipped.
			if (duplicateCheck == ActiveDirectoryDuplicateCheck.Group)
			{
				if(connectionToCheckAgainst.ConnectionType == ConnectionType.Group)
				{
					// Group to group
					if (!destinationGroup.StartsWith(connectionToCheckAgainst.Group, StringComparison.OrdinalIgnoreCase)
					    && !connectionToCheckAgainst.Group.StartsWith(destinationGroup, StringComparison.OrdinalIgnoreCase))
					{
						// No match, skip to next
						continue;
					}
				}
				else if (connectionToCheckAgainst.Group.Split(';').All(g => !g.StartsWith(destinationGroup, StringComparison.OrdinalIgnoreCase)))
				{
					// No match, skip to next
					continue;
				}
			}

			// In ID mode a non-group entry matches on the item ID alone, and none of the name,
			// host or field checks below run. Group entries still go through the name-based
			// checks.
			if (isIDMatchingMode && connectionToCheck.ConnectionType != ConnectionType.Group)
			{
				if (!AlreadyExistsByIDInternal(connectionToCheck, connectionToCheckAgainst))
				{
					continue;
				}

				return (true, connectionToCheckAgainstPair);
			}

			if (!string.Equals(connectionToCheckAgainst.Name, connectionToCheck.Name, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			// Unless the entry type is ignored, both the connection type and the subtype (compared
			// case-sensitively) must be equal.
			if (!syncConnection.Sync.IgnoreEntryTypeOnDuplicateCheck && (connectionToCheckAgainst.ConnectionType != connectionToCheck.ConnectionType || !string.Equals(connectionToCheckAgainst.ConnectionSubType, connectionToCheck.ConnectionSubType, StringComparison.Ordinal)))
			{
				continue;
			}

			// Group entries must also share the exact parent path ignoring case, so same-named
			// folders in different places stay distinct.
			if (connectionToCheckAgainst.ConnectionType == ConnectionType.Group && !(string.Equals(connectionToCheckAgainst.Name, connectionToCheck.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(connectionToCheckAgainst.Group, connectionToCheck.Group, StringComparison.OrdinalIgnoreCase)))
			{
				continue;
			}

			if (!string.Equals(connectionToCheckAgainst.Host, connectionToCheck.Host, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			// When folders are verified, the group path must match exactly and case-sensitively.
			if (syncConnection.Sync.VerifyFolderOnMismatch && !string.Equals(connectionToCheckAgainst.Group, connectionToCheck.Group, StringComparison.Ordinal))
			{
				continue;
			}

			// A description difference makes non-group entries fail to match. Group entries still
			// match when the mismatch action is Nothing or MakeExpired, and are skipped for the
			// other actions.
			if (GetImportDescription(syncConnection, fieldsToSynchronize).Item1 && !string.Equals(connectionToCheckAgainst.Description, connectionToCheck.Description, StringComparison.Ordinal))
			{
				if (connectionToCheck.ConnectionType != ConnectionType.Group)
				{
					continue;
				}

				switch (syncConnection.Sync.EntryMismatchAction)
				{
					case SyncActionEntryMismatch.Nothing:
					case SyncActionEntryMismatch.MakeExpired:
						break;
					default:
						continue;
				}
			}

			if (syncConnection.Sync.ImportKeywords && !string.Equals(connectionToCheckAgainst.MetaInformation.Keywords, connectionToCheck.MetaInformation.Keywords, StringComparison.Ordinal))
			{
				continue;
			}

			// Subclass-specific comparison, placed after the common checks.
			if (!AlreadyExistsInternal(connectionToCheck, connectionToCheckAgainst))
			{
				continue;
			}

			if (syncConnection.Sync.ImportGroup && !string.Equals(connectionToCheckAgainst.Group, connectionToCheck.Group, StringComparison.Ordinal))
			{
				continue;
			}

			return (true, connectionToCheckAgainstPair);
		}

		return (false, null);
	}

	/// <summary>
	/// Subclasses can replace the ID comparison used in ID mode. The default is AlreadyExistsByID.
	/// </summary>
	protected virtual bool AlreadyExistsByIDInternal(Connection connectionToCheck, Connection checkAgainstConnection) => AlreadyExistsByID(connectionToCheck, checkAgainstConnection);

	/// <summary>
	/// Creates a group connection from the template configured on the sync connection through
	/// Context.
	/// </summary>
	protected Connection CreateGroupTemplate(Connection connection)
	{
		return Context.CreateFromTemplate(connection.Sync.GroupTemplateID, false, ConnectionType.Group);
	}

	/// <summary>
	/// Creates an entry from the configured entry template. By default the type is Tab and an empty
	/// template is not allowed.
	/// </summary>
	protected Connection CreateTemplate(Connection connection, bool allowEmpty = false, ConnectionType defaultType = ConnectionType.Tab)
	{
		return Context.CreateFromTemplate(connection.Sync.TemplateID, allowEmpty, defaultType);
	}

	/// <summary>
	/// Template IDs that must exist before a sync can run. The default has none, so the template
	/// check always passes.
	/// </summary>
	protected virtual IEnumerable<string> GetConfiguredTemplateIDs(Connection connection) => Array.Empty<string>();

	/// <summary>
	/// Same mismatch test as deletion. The connections returned here go to ExpiredConnections
	/// instead.
	/// </summary>
	protected virtual Connection[] GetConnectionsToExpire(Connection syncConnection, List<(Connection c, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
	{
		if (syncConnection is null || connectionsFromCreationSource.IsNullOrEmpty() || createdConnections.IsNullOrEmpty())
		{
			return [];
		}

		LogDebug("Sync", "Getting connections to make expired");

		var result = new List<Connection>();

		foreach (var connectionToCheck in connectionsFromCreationSource)
		{
			var existence = AlreadyExists(syncConnection, connectionToCheck, createdConnections, isIDMatchingMode, fieldsToSynchronize);

			if (!existence.Item1)
			{
				LogDebug("Sync", "Making connection expired due to no match: " + connectionToCheck.c.Name);
				result.Add(connectionToCheck.c);
				ExecuteAfterMismatchAction(syncConnection, connectionToCheck, result);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Every debug line is prefixed with DebugHeader and the method name.
	/// </summary>
	protected void LogDebug(string method, string message)
	{
		Context.LogDebug($"{DebugHeader}.{method}::{message}");
	}

	/// <summary>
	/// If every segment Context returns is null or empty (or there are none), an empty array is
	/// returned instead. Callers then walk no segments for such a path.
	/// </summary>
	protected string[] SplitGroupPath(string groupPath)
	{
		var result = Context.SplitGroupPath(groupPath);

		return result.All(string.IsNullOrEmpty) ? [] : result;
	}

	/// <summary>
	/// Returns true when the existing connection changed. Group entries are never updated. An
	/// existing connection without an item ID only receives the produced entry's ID and is recorded
	/// in addedItemIDConnections, and its fields are left until a later run. Otherwise UpdateFields
	/// decides, and a connection that changed goes to updatedConnections.
	/// </summary>
	protected bool UpdateMatchingConnection(
		Connection syncConnection,
		List<Connection> updatedConnections,
		List<Connection> addedItemIDConnections,
		Connection createdConnection,
		Connection matchingConnection,
		SyncField[] fieldsToSynchronize)
	{
		if (createdConnection is null || matchingConnection is null)
		{
			return false;
		}

		if (createdConnection.ConnectionType == ConnectionType.Group)
		{
			return false;
		}

		if (string.IsNullOrEmpty(matchingConnection.SynchronizedItemID))
		{
			matchingConnection.SynchronizedItemID = createdConnection.SynchronizedItemID;
			addedItemIDConnections.Add(matchingConnection);
			return true;
		}

		if (!UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize))
		{
			return false;
		}

		updatedConnections.Add(matchingConnection);

		return true;
	}

	/// <summary>
	/// The first missing template aborts the sync, while empty IDs are skipped. The failure is
	/// always logged both as debug and as a silent error. The message box appears only for a manual
	/// run that is not set to silent.
	/// </summary>
	private bool ValidateConfiguredTemplates(SyncConnectionResult result, Connection connection)
	{
		foreach (var templateID in GetConfiguredTemplateIDs(connection))
		{
			if (string.IsNullOrEmpty(templateID))
			{
				continue;
			}

			if (Context.TemplateExists(templateID))
			{
				continue;
			}

			LogDebug(nameof(Sync), "Template '" + templateID + "' not found, synchronization aborted");
			Context.LogSilentError($"Synchronizer '{connection.Name}': the configured template '{templateID}' could not be found, synchronization aborted.");

			if (result.IsManual && !connection.Sync.IsSilent)
			{
				Context.ShowErrorMessage(RemoteDesktopManager.Properties.MsgResources.SynchronizerCannotRunTemplateNotFound);
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// Groups are created when either sync flag is set. Otherwise the first Group or ParentGroup
	/// field found decides, and only if it is enabled.
	/// </summary>
	public static bool GetCreateGroups(Connection connection, SyncField[] fieldsToSynchronize)
	{
		if (connection.Sync.CreateGroups || connection.Sync.SyncFolders)
		{
			return true;
		}

		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field is SyncFieldName.Group or SyncFieldName.ParentGroup);

		return field is { Enabled: true };
	}

	/// <summary>
	/// An explicit override on the sync settings wins. After that comes the Description field's
	/// override, then an empty string.
	/// </summary>
	public static string GetDescriptionOverride(Connection connection, SyncField[] fieldsToSynchronize)
	{
		if (!string.IsNullOrEmpty(connection.Sync.DescriptionAttributeOverride))
		{
			return connection.Sync.DescriptionAttributeOverride;
		}

		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Description);

		return field?.FieldOverride ?? string.Empty;
	}

	/// <summary>
	/// When the ImportDescription flag is set, the result is true with no field, and SetDescription
	/// then writes Description directly. Otherwise the Description field's enabled state decides.
	/// </summary>
	public static (bool, SyncField) GetImportDescription(Connection connection, SyncField[] fieldsToSynchronize)
	{
		if (connection.Sync.ImportDescription)
		{
			return (true, null);
		}

		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Description);

		return (field is { Enabled: true }, field);
	}

	/// <summary>
	/// The descriptor fixes which fields exist and in what order. A user field with the same name
	/// replaces the default, and user fields outside the descriptor are dropped. For example, with
	/// descriptor fields Host and IP and user settings for IP only, the result is the default Host
	/// followed by the user's IP.
	/// </summary>
	public SyncField[] GetFieldsToSynchronize(SyncField[] fields)
	{
		var result = new List<SyncField>();

		foreach (var descriptorField in FieldsToSynchronize)
		{
			var userField = fields?.FirstOrDefault(f => f.Field == descriptorField.Field);

			if (userField is not null)
			{
				result.Add(userField);
			}
			else
			{
				result.Add(descriptorField);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Base update touches only the folder and is skipped when folders are verified. Subclasses
	/// extend it for other fields and return whether anything changed.
	/// </summary>
	public virtual bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
	{
		var isUpdated = false;

		if (!syncConnection.Sync.VerifyFolderOnMismatch)
		{
			isUpdated = UpdateGroup(matchingConnection, createdConnection.Group);

			var origPath = createdConnection.Group.Split(';');

			// The produced entry may list several ';'-separated paths. If the stored destination
			// equals none of them, it is reset to the first path. For example, "X;Y" with a
			// destination of "Z" becomes "X".
			if (origPath.All(g => !matchingConnection.SyncedDestination.Equals(g, StringComparison.Ordinal)))
			{
				matchingConnection.SyncedDestination = origPath[0];
				isUpdated = true;
			}
		}

		return isUpdated;
	}

	/// <summary>
	/// The hosts are written through the mapped property when there is one. Otherwise they are
	/// joined with CRLF into AlternateHosts. The mode is switched on in both cases.
	/// </summary>
	protected static void SetAlternateHosts(Connection connection, SyncField[] fieldsToSynchronize, List<string> alternateHosts)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.AlternateHosts);

		if (field == null || !field.Enabled)
		{
			return;
		}

		connection.AlternateHostMode = AlternateHostMode.AlternateHosts;

		if (!SetValue(connection, field, alternateHosts))
		{
			connection.AlternateHosts = string.Join("\r\n", alternateHosts);
		}
	}

	/// <summary>
	/// Like the other Set* helpers, it does nothing when the field is missing or disabled.
	/// Otherwise the value goes to the mapped property, or to the default property when no mapping
	/// is set.
	/// </summary>
	protected static void SetAssetDomain(Connection connection, SyncField[] fieldsToSynchronize, string domain)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Domain);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, domain))
		{
			connection.MetaInformation.Domain = domain;
		}
	}

	protected static void SetAssetTag(Connection connection, SyncField[] fieldsToSynchronize, string tags)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.AssetTag);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, tags))
		{
			connection.MetaInformation.AssetTag = tags;
		}
	}

	/// <summary>
	/// The name gets the configured prefix and suffix, so prefix "AD-" and name "srv01" give
	/// "AD-srv01". The creation source and the item ID tie the entry to this sync, which lets later
	/// runs find it by creation source and match it by ID.
	/// </summary>
	protected static void SetBasicSettings(Connection syncConnection, Connection connection, string name, string itemID, string destinationGroup)
	{
		connection.Name = syncConnection.Sync.SessionNamePrefix + name + syncConnection.Sync.SessionNameSuffix;

		connection.CreationSource = syncConnection.IDString;
		connection.SynchronizedItemID = itemID;
		connection.RepositoryID = syncConnection.RepositoryID;

		// An empty destination keeps the template's group and leaves SyncedDestination unchanged.
		if (!string.IsNullOrEmpty(destinationGroup))
		{
			connection.Group = destinationGroup;
			connection.SyncedDestination = destinationGroup;
		}
	}

	/// <summary>
	/// When the ImportDescription flag enabled the import, no field is returned, so the description
	/// always goes straight to Description.
	/// </summary>
	protected static void SetDescription(Connection connection, SyncField[] fieldsToSynchronize, string description)
	{
		var (enabled, field) = GetImportDescription(connection, fieldsToSynchronize);

		if (!enabled)
		{
			return;
		}

		if (field is null)
		{
			connection.Description = description;
			return;
		}

		if (!SetValue(connection, field, description))
		{
			connection.Description = description;
		}
	}

	protected static void SetDeviceType(Connection connection, SyncField[] fieldsToSynchronize, string deviceType)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.DeviceType);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, deviceType))
		{
			connection.MetaInformation.DeviceType = deviceType;
		}
	}

	/// <summary>
	/// The port is read before the write and assigned back afterwards, so whatever the host write
	/// does to HostPort, the original port remains. With force, the field configuration is bypassed
	/// and Host is always set.
	/// </summary>
	protected static void SetHost(Connection syncConnection, Connection connection, SyncField[] fieldsToSynchronize, string host, bool force = false)
	{
		var port = connection.HostPort;

		var resolved = syncConnection.Sync.HostNamePrefix + host + syncConnection.Sync.HostNameSuffix;

		if (force)
		{
			connection.Host = resolved;
			connection.HostPort = port;
			return;
		}

		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Host);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, resolved))
		{
			connection.Host = resolved;
		}

		connection.HostPort = port;
	}

	protected static void SetInventoryManagement(Connection connection, SyncField[] fieldsToSynchronize, InventoryManagementType type, string url)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.InventoryManagementUrl);

		if (field == null || !field.Enabled)
		{
			return;
		}

		// The inventory type is set even when the URL itself is written through a mapped property.
		connection.MetaInformation.InventoryManagementType = type;

		if (!SetValue(connection, field, url))
		{
			connection.MetaInformation.InventoryManagementUrl = url;
		}
	}

	protected static void SetIP(Connection connection, SyncField[] fieldsToSynchronize, string ip)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.IP);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, ip))
		{
			connection.MetaInformation.IP = ip;
		}
	}

	protected static void SetMAC(Connection connection, SyncField[] fieldsToSynchronize, string mac)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.MAC);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, mac))
		{
			connection.MetaInformation.MAC = mac;
		}
	}

	protected static void SetManufacturer(Connection connection, SyncField[] fieldsToSynchronize, string manufacturer)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Manufacturer);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, manufacturer))
		{
			connection.MetaInformation.Manufacturer = manufacturer;
		}
	}

	protected static void SetModelInformation(Connection connection, SyncField[] fieldsToSynchronize, string modelInformation)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.ModelInformation);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, modelInformation))
		{
			connection.MetaInformation.ModelInformation = modelInformation;
		}
	}

	/// <summary>
	/// The field only controls whether this runs, and the OTP data is never written through a
	/// mapped property. Missing info, an empty key or a time step of zero or less resets the host
	/// OTP to an empty six-digit, SHA1, 30-second setup. Otherwise the given values are copied. In
	/// both cases the credential source mode is left alone for ServerOTP entries.
	/// </summary>
	protected static void SetOTPInformation(Connection connection, SyncField[] fieldsToSynchronize, OTPInfo otpInfo)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.OTP);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (otpInfo is null || string.IsNullOrEmpty(otpInfo.Key) || otpInfo.TimeStep <= 0)
		{
			if (connection.ConnectionType != ConnectionType.ServerOTP)
			{
				connection.OTP.SourceMode = CredentialSourceMode.Current;
			}

			connection.HostOTP = new()
			{
				Key = string.Empty,
				QRCodeAccountName = string.Empty,
				QRCodeApplicationName = string.Empty,
				CodeSize = OTPCodeSize.SixDigit,
				HashAlgorithm = OTPHashAlgorithm.Sha1,
				TimeStep = 30
			};

			return;
		}

		if (connection.ConnectionType != ConnectionType.ServerOTP)
		{
			connection.OTP.SourceMode = CredentialSourceMode.Static;
		}

		connection.HostOTP = new()
		{
			Key = otpInfo.Key,
			QRCodeAccountName = otpInfo.QRCodeAccountName,
			QRCodeApplicationName = otpInfo.QRCodeApplicationName,
			CodeSize = otpInfo.CodeSize,
			HashAlgorithm = otpInfo.HashAlgorithm,
			TimeStep = otpInfo.TimeStep
		};
	}

	protected static void SetPassword(Connection connection, SyncField[] fieldsToSynchronize, string password)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Password);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, password))
		{
			connection.HostPassword = password;
		}
	}

	protected static void SetPONumber(Connection connection, SyncField[] fieldsToSynchronize, string poNumber)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.PONumber);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, poNumber))
		{
			connection.MetaInformation.PONumber = poNumber;
		}
	}

	protected static void SetPurchaseDate(Connection connection, SyncField[] fieldsToSynchronize, DateTime? purchaseDate)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.PurchaseDate);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, purchaseDate))
		{
			connection.MetaInformation.PurchaseDate = purchaseDate;
		}
	}

	/// <summary>
	/// This changes the shared field descriptor's matching target for PuTTY entries only while the
	/// value is written, then restores it for later users of the same array.
	/// </summary>
	protected static void SetPuttyLoginName(Connection connection, SyncField[] fieldsToSynchronize, string username)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Username);

		if (field == null || !field.Enabled)
		{
			return;
		}

		var matchingField = field.MatchingField;
		field.MatchingField = SyncMatchingField.PuttyLoginName;

		// For non-PuTTY entries SetValue is never called, so they always fall through to the
		// terminal username.
		var isSet = connection.ConnectionType == ConnectionType.Putty && SetValue(connection, field, username);
		field.MatchingField = matchingField;

		if (isSet)
		{
			return;
		}

		if (connection.ConnectionType == ConnectionType.Putty)
		{
			connection.Putty.LoginName = username;
		}
		else
		{
			connection.Terminal.Username = username;
		}
	}

	protected static void SetRack(Connection connection, SyncField[] fieldsToSynchronize, string rack)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Rack);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, rack))
		{
			connection.MetaInformation.Rack = rack;
		}
	}

	protected static void SetRole(Connection connection, SyncField[] fieldsToSynchronize, string role)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Role);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, role))
		{
			connection.MetaInformation.Role = role;
		}
	}

	protected static void SetRoom(Connection connection, SyncField[] fieldsToSynchronize, string room)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Room);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, room))
		{
			connection.MetaInformation.Room = room;
		}
	}

	protected static void SetSerialNumber(Connection connection, SyncField[] fieldsToSynchronize, string serialNumber)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.SerialNumber);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, serialNumber))
		{
			connection.MetaInformation.SerialNumber = serialNumber;
		}
	}

	/// <summary>
	/// Writes the value as given. Unlike SetBasicSettings, no prefix or suffix is added.
	/// </summary>
	protected static void SetSessionName(Connection connection, SyncField[] fieldsToSynchronize, string sessionName)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.SessionName);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, sessionName))
		{
			connection.Name = sessionName;
		}
	}

	protected static void SetSite(Connection connection, SyncField[] fieldsToSynchronize, string site)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Site);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, site))
		{
			connection.MetaInformation.Site = site;
		}
	}

	protected static void SetTags(Connection connection, SyncField[] fieldsToSynchronize, string tags)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Tags);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, tags))
		{
			connection.MetaInformation.Keywords = tags;
		}
	}

	protected static void SetUrl(Connection connection, SyncField[] fieldsToSynchronize, string url)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Url);

		if (field == null || !field.Enabled)
		{
			return;
		}

		// The type-based target is assigned to the shared field descriptor and is not restored
		// afterwards. Later users of the same array see the target chosen for this entry.
		field.MatchingField = connection.ConnectionType switch
		{
			ConnectionType.WebBrowser => SyncMatchingField.WebBrowserUrl,
			ConnectionType.DataEntry => SyncMatchingField.DataEntryUrl,
			_ => SyncMatchingField.Host
		};

		if (!SetValue(connection, field, url))
		{
			switch (connection.ConnectionType)
			{
				case ConnectionType.WebBrowser:
					connection.WebBrowserUrl = url;
					break;
				
				case ConnectionType.DataEntry:
					connection.DataEntry.Url = url;
					break;
				
				default:
					connection.Host = url;
					break;
			}
		}
	}

	protected static void SetUsername(Connection connection, SyncField[] fieldsToSynchronize, string username)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Username);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, username))
		{
			connection.HostUserName = username;
		}
	}

	/// <summary>
	/// Returns false only when no mapping is set, so that the caller writes its default property.
	/// Otherwise the value is set through reflection on the property named by MatchingFieldName.
	/// </summary>
	protected static bool SetValue(Connection connection, SyncField field, object value)
	{
		if (field.MatchingField == SyncMatchingField.None)
		{
			return false;
		}

		ReflectionUtils.SetPropertyValue(connection, field.MatchingFieldName, value);

		return true;
	}

	protected static void SetVMRCHost(Connection connection, SyncField[] fieldsToSynchronize, string host)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Host);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, host))
		{
			connection.VMRC.Hostname = host;
		}
	}

	protected static void SetWarranty(Connection connection, SyncField[] fieldsToSynchronize, DateTime? warranty)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Warranty);

		if (field == null || !field.Enabled)
		{
			return;
		}

		if (!SetValue(connection, field, warranty))
		{
			connection.MetaInformation.Warranty = warranty;
		}
	}

	/// <summary>
	/// Reports whether writing the value would change the connection. A missing or disabled field
	/// always gives false.
	/// </summary>
	protected bool NeedsUpdate(Connection connection, SyncFieldName fieldName, SyncField[] fieldsToSynchronize, object value)
	{
		var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == fieldName);

		if (field is not { Enabled: true })
		{
			return false;
		}

		if (fieldName == SyncFieldName.SshKey)
		{
			// The SSH key value must be a two-element tuple of strings (private key, public key).
			// Any other shape gives false, and a difference in either key gives true.
			if (value is not ITuple { Length: 2 } tuple || tuple[0] is not string privateKey || tuple[1] is not string publicKey)
			{
				return false;
			}

			return connection.Credentials.PrivateKeyData != privateKey
			       || connection.Credentials.PublicKey != publicKey;
		}

		if (fieldName == SyncFieldName.OTP)
		{
			if (value is not OTPInfo otpInfo)
			{
				return false;
			}

			// The OTP value is compared with what Context reports as configured on the connection,
			// across all six properties. A connection with no configured info gives false.
			var configuredInfo = Context.GetConfiguredOTPInfo(connection);

			if (configuredInfo is null)
			{
				return false;
			}

			return configuredInfo.Key != otpInfo.Key
			       || configuredInfo.TimeStep != otpInfo.TimeStep
			       || configuredInfo.HashAlgorithm != otpInfo.HashAlgorithm
			       || configuredInfo.CodeSize != otpInfo.CodeSize
			       || configuredInfo.QRCodeAccountName != otpInfo.QRCodeAccountName
			       || configuredInfo.QRCodeApplicationName != otpInfo.QRCodeApplicationName;
		}

		// With no mapping, the value is compared with the field's default property. For example,
		// Host "srv1" against the value "srv2" gives true, and a null value gives true only when
		// the default is non-null.
		if (field.MatchingField == SyncMatchingField.None)
		{
			var defaultValue = GetDefaultMatchingField(connection, fieldName);

			if (value is null)
			{
				return defaultValue != null;
			}

			return !value.Equals(defaultValue);
		}

		// Reads the mapped property through reflection. Any failure, such as an unknown property
		// name, is logged and reported as no update.
		try
		{
			return !Equals(ReflectionUtils.GetPropertyValue(connection, field.MatchingFieldName), value);
		}
		catch
		{
			LogDebug(nameof(NeedsUpdate), $"Connection has no property matching \"{field.MatchingFieldName}\"");
			return false;
		}
	}

	/// <summary>
	/// Both Group and ParentGroup map to the group path. Fields not listed here give null, so
	/// NeedsUpdate reports a change for any non-null value of such a field.
	/// </summary>
	private static object GetDefaultMatchingField(Connection connection, SyncFieldName field) => field switch
	{
		SyncFieldName.SessionName => connection.Name,
		SyncFieldName.Host => connection.Host,
		SyncFieldName.Description => connection.Description,
		SyncFieldName.Group => connection.Group,
		SyncFieldName.InventoryManagementUrl => connection.MetaInformation.InventoryManagementUrl,
		SyncFieldName.IP => connection.MetaInformation.IP,
		SyncFieldName.Domain => connection.MetaInformation.Domain,
		SyncFieldName.MAC => connection.MetaInformation.MAC,
		SyncFieldName.Manufacturer => connection.MetaInformation.Manufacturer,
		SyncFieldName.ModelInformation => connection.MetaInformation.ModelInformation,
		SyncFieldName.SerialNumber => connection.MetaInformation.SerialNumber,
		SyncFieldName.PONumber => connection.MetaInformation.PONumber,
		SyncFieldName.PurchaseDate => connection.MetaInformation.PurchaseDate,
		SyncFieldName.Warranty => connection.MetaInformation.Warranty,
		SyncFieldName.Username => connection.HostUserName,
		SyncFieldName.Password => connection.HostPassword,
		SyncFieldName.SshKey => connection.Credentials.PrivateKeyData,
		SyncFieldName.Tags => connection.MetaInformation.Keywords.EnsureQuote(),
		SyncFieldName.Url => connection.Url,
		SyncFieldName.AlternateHosts => connection.AlternateHosts,
		SyncFieldName.ParentGroup => connection.Group,
		SyncFieldName.Site => connection.MetaInformation.Site,
		SyncFieldName.Room => connection.MetaInformation.Room,
		SyncFieldName.Rack => connection.MetaInformation.Rack,
		SyncFieldName.AssetTag => connection.MetaInformation.AssetTag,
		_ => null,
	};

	/// <summary>
	/// The group value may hold several ';'-separated paths. The method returns false when the new
	/// path equals the whole value or any one path in it. Otherwise it replaces the path equal to
	/// SyncedDestination (the last such one), or the whole value when none is equal. For example,
	/// "A;B" with destination "B" and a new path "C" becomes "A;C".
	/// </summary>
	private bool UpdateGroup(Connection connection, string group)
	{
		void SetGroup(string value)
		{
			// Sub-connections are checked before the assignment, while Group still holds the old
			// path, and are moved only if there were any.
			var hasSubConnections = Context.HasSubConnections(connection);

			connection.Group = value;

			if (hasSubConnections)
			{
				Context.MoveSubConnections(connection);
			}
		}

		if (connection.Group.Equals(group))
		{
			return false;
		}

		var origPath = connection.Group.Split(';');

		var index = -1;

		for (var i = 0; i < origPath.Length; i++)
		{
			if (origPath[i].Equals(group, StringComparison.Ordinal))
			{
				return false;
			}

			if (origPath[i].Equals(connection.SyncedDestination))
			{
				index = i;
			}
		}

		if (index == -1)
		{
			SetGroup(group);
			return true;
		}

		origPath[index] = group;

		// The replaced path list is rebuilt with the ';' separator before it is assigned.
		SetGroup(StringUtils.Concat(origPath, ";"));

		return true;
	}
}

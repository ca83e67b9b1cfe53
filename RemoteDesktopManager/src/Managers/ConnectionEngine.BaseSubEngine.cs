/*
 * Decides whether a connection's password may be revealed and whether a private or global
 * connection may be saved, inside the connection engine's security sub-engine. BaseSubEngine gives
 * each sub-engine a back-reference to its owning ConnectionEngine and reads Context through it.
 * The disabler sets an engine flag when built and clears it on Dispose, so it fits a using block.
 * Password checks follow credential links to a linked entry, an inherited group or the legacy
 * parent, and recurse into CanViewPassword for that target.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public sealed partial class ConnectionEngine : IConnectionEngine
	{
		/// <summary>
		/// The flag is a plain bool, not a count, so with two nested disablers it is cleared as
		/// soon as the inner one is disposed.
		/// </summary>
		private sealed class LoadDataSourceSettingsFromOfflineIfNotYetLoadedDisabler : IDisposable
		{
			private readonly ConnectionEngine engine;

			public LoadDataSourceSettingsFromOfflineIfNotYetLoadedDisabler(ConnectionEngine engine)
			{
				this.engine = engine;

				// A null engine makes both the constructor and Dispose do nothing.
				if(this.engine == null)
				{
					return;
				}

				this.engine.disableLoadDataSourceSettingsFromOfflineIfNotYetLoaded = true;
			}

			public void Dispose()
			{
				if(engine == null)
				{
					return;
				}

				engine.disableLoadDataSourceSettingsFromOfflineIfNotYetLoaded = false;
			}
		}

		public class BaseSubEngine
		{
			public BaseSubEngine(ConnectionEngine engine)
			{
				this.Engine = engine;
			}

			public ContextSubDataSource Context
			{
				// Context is not cached here; each read goes through Engine, so it reflects
				// whatever context the engine holds at that moment.
				get { return this.Engine.Context; }
			}

			public ConnectionEngine Engine
			{
				get;
				init;
			}
		}

		public partial class SecuritySubEngine : BaseSubEngine
		{
			private static CanSaveResult CreateCanSaveOk(SaveMode saveMode)
			{
				return new CanSaveResult(saveMode);
			}

			/// <summary>
			/// Private connections only. A non-static credential ID allows viewing only for data
			/// entry types or when the ID is empty. Among static IDs, only one specific ID walks
			/// the inherited groups, and any other static ID falls through to true.
			/// </summary>
			private bool CanViewPasswordPrivate(Connection connection)
			{
				if (Connection.IsStaticCredentialID(connection.CredentialConnectionID))
				{
					if (connection.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF")
					{
						Connection[] inheritedGroups = this.Engine.GetInheritedGroups(connection, true);
						// The walk runs from the last inherited group back to the first; with
						// groups [root, mid, leaf], leaf is checked first. Null groups are
						// skipped. So is a group that carries the same static ID without a
						// credentials override. The first remaining group decides, and if every
						// group is skipped the result is true.
						for (int i = inheritedGroups.Length - 1; i > -1; i--)
						{
							Connection inheritedGroup = inheritedGroups[i];
							if (inheritedGroup != null)
							{
								if (inheritedGroup.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" && !ConnectionOverrideManager.HasCredentialsOverride(inheritedGroup, Context, OverrideMode.Lookup))
								{
									continue;
								}

								return this.CanViewPassword(inheritedGroup, false, false);
							}
						}
					}
				}
				else
				{
					return ConnectionDefinitionManager.IsDataEntryType(connection) || string.IsNullOrEmpty(connection.CredentialConnectionID);
				}

				return true;
			}

			/// <summary>
			/// Returns the override-applied clone alongside the answer. The clone is null when no
			/// data source is set, when reveal is disabled or when the connection is private.
			/// </summary>
			private (bool canViewPassword, Connection clonedConnectionMaybe) CanViewPasswordResolved(Connection connection)
			{
				if (ConnectionManager.DataSource == null)
				{
					return (false, null);
				}

				if (Context.RevealPasswordDisabled)
				{
					return (false, null);
				}

				if (connection.IsPrivate)
				{
					return (this.CanViewPasswordPrivate(connection), null);
				}

				// Overrides are applied to a clone so the caller's connection is left unchanged.
				Connection clone = connection.Clone(true, false);
				if (ConnectionOverrideManager.HasOverride(clone, Context, OverrideMode.Lookup))
				{
					ConnectionOverrideManager.ApplyOverride(clone, OverrideMode.Lookup, true, null);
				}

				bool canViewPassword = true;
				string credentialConnectionId = ConnectionDefinitionManager.GetCredentialConnectionId(clone);
				
				// An empty credential ID or a Dashlane connection skips resolution, leaving
				// viewing allowed.
				if (!string.IsNullOrEmpty(credentialConnectionId) && clone.ConnectionType != ConnectionType.Dashlane)
				{
					if (!Connection.IsStaticCredentialID(credentialConnectionId))
					{
						var member = EngineCurrencyManager.DataSourceEngine.FindConnection(credentialConnectionId);
						// A linked credential entry that cannot be found leaves the answer at
						// true.
						if (member != null)
						{
							canViewPassword = CanViewPassword(member, false, false);
						}
					}
					else
					{
						// This branch tests the clone's own CredentialConnectionID field rather
						// than the resolved ID. It walks the groups like CanViewPasswordPrivate
						// but stops at the first decisive group.
						if (clone.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF")
						{
							Connection[] inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(clone, true, null);
							for (int i = inheritedGroups.Length - 1; i > -1; i--)
							{
								Connection inheritedGroup = inheritedGroups[i];
								if (inheritedGroup != null)
								{
									if (inheritedGroup.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" && !ConnectionOverrideManager.HasCredentialsOverride(inheritedGroup, Context, OverrideMode.Lookup))
									{
										continue;
									}

									canViewPassword = CanViewPassword(inheritedGroup, false, false);

									break;
								}
							}
						}
						else if (clone.CredentialConnectionID == "E2CC9029-CA3A-4308-BA54-16D5029BC8ED")
						{
							// With no legacy parent the answer stays true.
							if (clone.ParentLegacy != null)
							{
								canViewPassword = CanViewPassword(clone.ParentLegacy, false, false);
							}
						}
					}
				}

				return (canViewPassword, clone);
			}

			/// <summary>
			/// Returns null for a connection that is neither private nor global, so the caller must
			/// run its other checks. For private connections, read-only mode is the only thing that
			/// blocks saving. For global ones, read-only is checked before administrator rights.
			/// </summary>
			private CanSaveResult PrivateOrGlobalCanSaveResult(Connection connection, SaveMode saveMode)
			{
				if (connection.IsPrivate)
				{
					if (this.Engine.IsReadOnly)
					{
						return CreateCanSave(saveMode,
							CanSaveResult.ValidationError.DataSourceReadOnly);
					}

					return SecuritySubEngine.CreateCanSaveOk(saveMode);
				}

				if (connection.IsGlobal)
				{
					if (this.Engine.IsReadOnly)
					{
						return CreateCanSave(saveMode,
							CanSaveResult.ValidationError.DataSourceReadOnly);
					}

					if (Context.IsAdministrator)
					{
						return SecuritySubEngine.CreateCanSaveOk(saveMode);
					}

					return CreateCanSave(saveMode,
						CanSaveResult.ValidationError.AccessDenied);
				}

				return null;
			}
		}
	}
}

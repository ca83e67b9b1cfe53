/*
 * Loads a data source's connections into its engine, in a fixed order. It unlocks and initializes
 * the data source, upgrades its database and applies the first half of its policies. Then it
 * registers the product, loads the user's security, applies the remaining policies and checks
 * access and the vault. Only when the source has changed does it fetch and merge the entries.
 * Shared state is the static IsReady flag, which is cleared while the current vault loads, and
 * LoadedDataSourceID, which marks whose connection overrides are held. Refusals end the load
 * either by returning early or by throwing UserCancelConnectionException.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class ConnectionManager
	{
		#region Methods

		/// <summary>
		/// engine is passed by ref because a repository change can replace it with
		/// dataSource.Engine, and the caller then keeps the new engine. When hasChanged is false
		/// the entries are not fetched again; only readiness is set and the offline copy is saved.
		/// </summary>
		internal static void LoadConnectionsFromDataSource(ref ConnectionEngine engine, Boolean hasChanged)
		{
			if (engine?.DataSource == null)
				return;

			using (DebugStopwatchManager.Create("LoadConnectionsFromDataSource"))
			{
				var dataSource = engine.DataSource;
				var isCurrent = engine.IsCurrentSharedVault(dataSource);
				// Only the current shared vault clears IsReady. It is set back to true only at the
				// end of a load, in the unchanged branch, or just before the repository redirect.
				if (isCurrent)
					IsReady = false;
				// Sources that offer two-factor but have no security support go through the legacy
				// unlock; a failed unlock ends the load.
				if (dataSource.IsTwoFactorAvailable && !dataSource.IsSecuritySupported)
				{
					if (!LockManager.EnsureDataSourceUnlockedTwoFactorLegacy(dataSource))
						return;
				}
				if (!dataSource.Initialize())
					return;

				if (isCurrent)
				{
					// Only the current vault upgrades its database; a failed upgrade stops the
					// load before any policy runs.
					if (!DataSourceManager.UpgradeDatabase(engine))
						return;
				}

				// Part 1 applies the data source policies before the user's security exists. A
				// vault that is not independent skips it and only takes its parent's cache ID.
				if (!ValidatePoliciesPart1(engine, hasChanged))
					return;

				if (!RegistrationManager.IsReady() && SecurityManager.HasEditableUserChanged)
				{
					// The flag is cleared after one attempt, so the serial is read from the user
					// once per change of the editable user.
					RegistrationManager.TrySetSerialFromUser(engine);
					SecurityManager.HasEditableUserChanged = false;
				}

				RegistrationManager.TrySetSerial(engine);

				if (!RegistrationManager.IsReady() && dataSource.IsLogged)
				{
					// A missing Upgrader counts as no upgrade pending.
					bool isUpgradingDsRequired = dataSource.Upgrader?.IsUpgradeRequired ?? false;
					// In hub mode, registration is checked only by the engine that
					// EngineCurrencyManager holds as the data source engine. Outside hub mode it
					// is checked by any engine.
					if (!isUpgradingDsRequired && (DataSourceManager.IsHub && engine == EngineCurrencyManager.DataSourceEngine || !DataSourceManager.IsHub))
						CheckRegistration();
				}

				// The error text is the credentials message, then a blank line, then "label: user
				// name".
				if (isCurrent && !engine.LoadSecurity())
					throw new UserSecurityConnectionException(String.Format(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials + "\r\n\r\n{0}", UIResources.lblUserName + ": " + dataSource.Security.CurrentLoggedUserName));

				// Part 2 needs the security loaded just above, so it cannot move before the throw.
				if (!ValidatePoliciesPart2(engine, hasChanged))
					return;

				dataSource.LoadUserOverrides();
				LoadConnectionsFromDataSourceLogMessages(engine);

				if (!engine.Context.User.UserHasAccess())
				{
					// The refusal is shown unless the context already recorded a lost access or
					// the source is going online. The flag is then reset, so a later refusal shows
					// the message again.
					if (!engine.Context.UserAlreadyLostAccess && !dataSource.IsGoingOnline)
						UIManager.ShowMessage(MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);

					engine.Context.UserAlreadyLostAccess = false;
					return;
				}

				// With no vault selected, or an empty vault ID that is not allowed, the first real
				// vault by name is selected. For example, with vaults "Beta" and "Alpha" plus the
				// none vault, "Alpha" is chosen.
				if (RepositoryConsts.IsNoneRepositoryID(engine.RepositoryID) || !RepositoryManager.IsEmptyVaultIdAllowed(engine.RepositoryID, dataSource.IsEmptyVaultIdAllowed))
				{
					if(engine.Context.Repositories.Any(x => !RepositoryConsts.IsNoneRepositoryID(x.ID)))
					{
						var repo = engine.Context.Repositories.Where(x => !RepositoryConsts.IsNoneRepositoryID(x.ID)).OrderBy(r => r.Name).First();
						SelectRepository(dataSource.ID, repo.ID);
					}
				}

				ContextSubDataSource context = engine.Context;
				if (dataSource.VaultMode == VaultMode.Independent)
				{
					var hasAccessToRepository = context.HasAccessToRepository(engine.RepositoryID, dataSource.Security.IsRepositorySupported);
					if (!hasAccessToRepository)
					{
						RepositoryEntity[] repositories = context.Repositories;
						// With no vaults, or only the none vault, the source falls back to the
						// none repository. The engine is taken again for that repository, and
						// hasChanged is forced on so its entries are fetched.
						if (ArrayUtils.IsNullOrEmpty(repositories) || (repositories.Length == 1 && RepositoryConsts.IsNoneRepositoryID(repositories[0].ID)))
						{
							dataSource.RepositoryID = RepositoryConsts.NoneRepositoryID.ToString();
							engine = dataSource.Engine;
							hasChanged = true;
						}
						else
						{
							// This branch ends the load by throwing, so readiness is restored
							// first.
							if (isCurrent)
								IsReady = true;
							RepositoryEntity repo = repositories.Where(x => !RepositoryConsts.IsNoneRepositoryID(x.ID)).OrderBy(r => r.Name).First();
							// The IDs are copied to locals because a lambda cannot capture the ref
							// parameter engine.
							var repoId = repo.ID;
							var dataSourceId = engine.DataSourceID;
							engine.DataSource.RepositoryID = repo.IDString;
							// SelectRepository is queued with 100 as its second argument, and the
							// thrown cancel aborts this load. The queued selection then runs its
							// own refresh of the chosen vault.
							ThreadManager.Push(() => SelectRepository(dataSourceId, repoId), 100);
							throw new UserCancelConnectionException();
						}
					}
				}

				if (hasChanged)
				{
					Connection[] entries;
					using (DebugStopwatchManager.Create("GetConnections"))
					{
						// GetConnections can change the data source's RepositoryID. When it does,
						// the engine is fetched again so the rest of the load works on that
						// vault's engine.
						String previousRepositoryId = dataSource.RepositoryID;
						entries = dataSource.GetConnections(engine);
						if (previousRepositoryId != dataSource.RepositoryID)
							engine = dataSource.Engine;

						// PAM provider descriptors are reloaded only for identity vaults on
						// sources that support the PAM template.
						if (dataSource.PamAnyIdentityTemplate.IsSupported && engine.Repository.RepositorySettings.VaultContentType == VaultContentType.Identity)
							PamProviderTypeManager.ReloadDescriptors();
						engine.SetConnectionsPrivateVaultModeIfRequired();

						if (dataSource.VaultMode == VaultMode.Independent && dataSource is BaseXmlConnectionDataSource xmlDatasource)
						{
							xmlDatasource.IsReady = true;

							// Master key handling runs once per data source, until
							// HasPromptedForMasterKey is set.
							if (!xmlDatasource.HasPromptedForMasterKey && xmlDatasource.SupportMasterKey)
							{
								if (StringUtils.IsNullOrEmpty(xmlDatasource.MasterKey))
								{
									// With no stored key, the user is asked only when prompting is
									// on and no password is held. The flag becomes the prompt's
									// result, so a refused prompt is offered again on a later
									// load.
									if (xmlDatasource.PromptForMasterKeyPassword && String.IsNullOrWhiteSpace(xmlDatasource.MasterKeyPassword))
										dataSource.HasPromptedForMasterKey = ActionManager.ChangeMasterKey();
								}
								else
								{
									// A stored key becomes the master key password as a plain
									// string, and no prompt is shown.
									xmlDatasource.MasterKeyPassword = xmlDatasource.MasterKey.FromSecureString();
									dataSource.HasPromptedForMasterKey = true;
								}

								// The saved options entry with this ID is removed and the XML
								// source is added in its place, so the sensitive options carry the
								// updated master key state.
								var option = OptionManager.OptionSensitive.DataSources.FirstOrDefault(d => d.ID == dataSource.ID);
								OptionManager.OptionSensitive.RemoveDataSource(option);
								OptionManager.OptionSensitive.AddOrUpdateDataSource(xmlDatasource);
							}
						}
						// A null result stops here, after the XML handling above, so IsReady stays
						// false for the current vault and no offline save happens.
						if (entries == null)
						{
							LogManager.LogDebug(MsgResources.UnableToRetrieveEntries);
							return;
						}

						// Only a root entry whose offline action is not IgnoreOffline replaces the
						// engine's root.
						var cachedRoot = entries.FirstOrDefault(c => c.ConnectionType == ConnectionType.Root && c.OfflineAction != OfflineAction.IgnoreOffline);
						if (cachedRoot != null)
							engine.RootConnection = cachedRoot;
					}

					if (isCurrent)
						IsReady = true;

					// The logged user name is kept as the offline user name only when none is set
					// yet.
					if (String.IsNullOrEmpty(engine.OfflineEngine.OfflineUserName))
						engine.OfflineEngine.OfflineUserName = dataSource.Security.CurrentLoggedUserName;

					// Names are reset and favorite folders reloaded after the merge, so both
					// reflect the new entry list.
					MergeConnections(engine, dataSource, entries);
					engine.ResetNameFormatted();
					FavoriteManager.LoadFolders(engine);
				}
				else
				{
					// The unchanged branch sets IsReady whether or not the vault is current.
					IsReady = true;
				}

				// The offline copy is saved on both branches, after any merge.
				OfflineManager.Save(engine);
			}
		}

		/// <summary>
		/// Cache details are logged only when the source has intelligent caching and the profiler
		/// runs at caching level. A null dataSource falls back to the engine's own.
		/// </summary>
		internal static void LogConnectionCacheInfo(ConnectionEngine engine, BaseConnectionDataSource dataSource = null)
		{
			if (engine == null)
				return;

			if (dataSource == null)
				dataSource = engine.DataSource;

			if (dataSource == null)
				return;

			if (!dataSource.IsIntelligentCachingEnabled)
				return;

			if (!ProfileManager.IsProfilerLevel(ProfilerLevel.Caching))
				return;

			ProfileManager.LogDebug("Version: 0x" + engine.ConnectionCacheVersion.ByteArrayToHexString(), ProfilerLevel.Caching);
			ProfileManager.LogDebug("CacheID: " + engine.ConnectionCacheID, ProfilerLevel.Caching);
		}

		/// <summary>
		/// Builds a one-line label for the load, such as "UI - [type : source] - [Sales] - mode -
		/// arch". The "UI - " prefix appears only for the current UI engine, and the vault and
		/// architecture parts only when they are set.
		/// </summary>
		private static String GetLoadConnectionsDetailText(ConnectionEngine engine)
		{
			var dataSource = engine?.DataSource;
			if (dataSource == null)
				return "[Null]";

			string currentUiText = engine == EngineCurrencyManager.CurrentUIEngine ? "UI - " : String.Empty;
			string runningArchitectureText = String.IsNullOrEmpty(SystemManager.RunningArchitectureBit) ? String.Empty : (" - " + SystemManager.RunningArchitectureBit);
			String offlineModeText = engine.GetOfflineMode().ToString();
			String repoName = String.IsNullOrEmpty(engine.Repository?.Name) ? String.Empty : (" - [" + engine.Repository?.Name + "]");
			return $"{currentUiText}[{dataSource.TypeName} : {dataSource.ToString()}]{repoName} - {offlineModeText}{runningArchitectureText}";
		}

		/// <summary>
		/// An unreachable source always ends the online load with a cancel. Before that it either
		/// goes offline, when offline mode is available and auto-offline is set or the user answers
		/// Yes, or shows an error. IsReady follows only a successful switch to offline.
		/// </summary>
		private static void GoOfflineIfDataSourceIsNotAvailable(ConnectionEngine engine)
		{
			var dataSource = engine?.DataSource;
			if (dataSource == null)
				return;

			if (!DataSourceManager.IsDataSourceOnline(dataSource))
			{
				if (engine.OfflineModeAvailable(true) && (dataSource.AutoGoOffline || UIManager.ShowYesNoQuestionMessage(MsgResources.TheDataSourceIsOfflineDoYouWantToConnectInOfflineMode) == DialogResult.Yes))
				{
					dataSource.HasVerifiedPromptForOfflineMode = true;
					OfflineManager.GoOffline(engine);
					if (OfflineManager.IsOffline)
						IsReady = true;
				}
				else
					UIManager.ShowErrorMessage(MsgResources.TheDataSourceIsOffline);

				throw new UserCancelConnectionException();
			}
			else if (CheckPromptForOfflineMode(engine))
				throw new UserCancelConnectionException();
		}

		/// <summary>
		/// A hub matches through its user vault's ID, and a private hub vault through its parent's
		/// ID. Any other source, or a hub without a user vault, is compared by its own ID.
		/// </summary>
		private static bool IsLoadedDataSource(BaseConnectionDataSource dataSource)
		{
			switch (dataSource)
			{
				case null:
					return false;
				case HubConnectionDataSource hub when hub.UserVaultDataSource != null && LoadedDataSourceID.Equals(hub.UserVaultDataSource.ID):
				case HubPrivateConnectionDataSource privateVault when LoadedDataSourceID.Equals(privateVault.Parent.ID):
					return true;
				default:
					return LoadedDataSourceID == dataSource.ID;
			}
		}

		/// <summary>
		/// True on the first load of a data source's overrides and whenever the stored overrides differ
		/// from the ones held; the data source then counts as the loaded one.
		/// </summary>
		private static bool HasConnectionOverridesChanged(BaseConnectionDataSource dataSource)
		{
			var changed = !IsLoadedDataSource(dataSource) || dataSource.Security.GetConnectionOverrides() != dataSource.Context.UserOverride.ConnectionUserOverridesSaverString;
			LoadedDataSourceID = dataSource.ID;
			return changed;
		}

		/// <summary>
		/// Returns true only for the current shared vault when its overrides changed. In that case
		/// the stored override string is held, and every connection of the data source's engine
		/// drops its cached override mode so it is worked out again.
		/// </summary>
		private static bool LoadConnectionOverrides(BaseConnectionDataSource dataSource, ConnectionEngine engine)
		{
			if (dataSource == null || engine == null)
				return false;

			if (!engine.IsCurrentSharedVault(dataSource))
				return false;

			using (DebugStopwatchManager.Create("Load connection overrides"))
			{
				using (DebugStopwatchManager.Create("Has changes"))
				{
					if (!HasConnectionOverridesChanged(dataSource))
						return false;
				}

				using (DebugStopwatchManager.Create("Reload"))
				{
					dataSource.Context.UserOverride.ConnectionUserOverridesSaverString = dataSource.Security.GetConnectionOverrides();

					dataSource.Engine.InternalConnectionList.List.ForEach(c =>
					{
						c?.ResetOverrideMode();
					});
				}
				return true;
			}
		}

		/// <summary>
		/// Writes each layer that sets the offline mode to the log at policy level: the resolved
		/// mode, group policy, data source settings, user settings, data source config and vault.
		/// Nothing is logged for sources without offline support.
		/// </summary>
		private static void LoadConnectionsFromDataSourceLogMessages(ConnectionEngine engine)
		{
			if (!BusinessManager.OptionService.IsProfilerLevel(ProfilerLevel.Policy))
				return;

			var dataSource = engine?.DataSource;
			if (dataSource == null)
			{
				ProfileManager.LogDebug("> dataSource : null", ProfilerLevel.Policy);
				return;
			}

			if (!dataSource.SupportOfflineMode)
				return;

			ProfileManager.LogDebug($"> {UIResources.lblOfflineMode} : {engine.GetOfflineMode(),10}", ProfilerLevel.Policy);
			OfflineManager.OfflineModeLogMessages(engine);
			ProfileManager.LogDebug($"> {UIResources.lblGroupPolicySettings} : {PolicyManager.Policy.OfflineMode,10}", ProfilerLevel.Policy);
			ProfileManager.LogDebug($"> {UIResources.lblDataSourceSettings} : {engine.DataSourceSettings?.OfflineMode.ToString() ?? String.Empty,10}", ProfilerLevel.Policy);
			ProfileManager.LogDebug($"> {UIResources.lblUserSettings} : {dataSource.Context.CustomSecurity.OfflineMode,10}", ProfilerLevel.Policy);

			string offlineText;
			// For the two modes that allow a cache, the caching mode is shown instead of the
			// offline mode itself.
			switch (dataSource.OfflineMode)
			{
				case OfflineMode.AllowOfflineMode:
				case OfflineMode.ReadCacheConnections:
					offlineText = LocalizationManager.GetEnumText(dataSource.CachingMode);
					break;
				default:
					offlineText = LocalizationManager.GetEnumText(dataSource.OfflineMode);
					break;
			}
			ProfileManager.LogDebug($"> {UIResources.lblDataSourceConfig} : {offlineText,10}", ProfilerLevel.Policy);

			// An engine with no repository counts as allowing offline.
			offlineText = engine.Repository == null || engine.Repository.IsAllowedOffline ? UIResources.lblAllowOffline : BusinessResources.OfflineMode_Disabled;
			ProfileManager.LogDebug($"> {UIResources.lblVault} : {offlineText,10}", ProfilerLevel.Policy);
		}

		/// <summary>
		/// engine must not be null, because its DataSource is read before any check.
		/// </summary>
		private static void LoadConnectionsLogDebug(ConnectionEngine engine)
		{
			var dataSource = engine.DataSource;

			if (ProfileManager.IsProfilerLevel(ProfilerLevel.Policy))
			{
				ProfileManager.LogDebug($"Offline Mode : {engine.GetOfflineMode()}", ProfilerLevel.Policy);
				ProfileManager.LogDebug($"Caching Mode : {dataSource.CachingMode}", ProfilerLevel.Policy);
				ProfileManager.LogDebug($"Caching Type : {dataSource.SessionCachingType}", ProfilerLevel.Policy);
			}

			LogConnectionCacheInfo(engine, dataSource);
		}

		/// <summary>
		/// The offline copy is saved right after the settings load, before policies run. A refused
		/// policy throws a cancel rather than returning.
		/// </summary>
		private static void LoadDataSourceSettingsFromDataSource(ConnectionEngine engine)
		{
			if (engine == null)
				return;

			using (DebugStopwatchManager.Create("LoadDataSourceSettings"))
			{
				engine.DataSource.LoadDataSourceSettings();

				OfflineManager.Save(engine);

				if (!DataSourceManager.ApplyPolicies(engine.DataSourceSettings, true))
					throw new UserCancelConnectionException();
			}
		}

		/// <summary>
		/// Fills the engine with the entries of its offline copy, when it holds none yet or force is set
		/// (after an offline change); nothing changes when the copy cannot be read. As in a load, an
		/// attached-file entry becomes the engine's root.
		/// </summary>
		internal static void LoadConnectionsFromOffline(ConnectionEngine engine, Boolean force = false)
		{
			if (engine == null || (!force && engine.InternalConnectionList.Any()))
				return;

			var connections = engine.OfflineEngine?.LoadConnectionsFromOfflineFile()?.Where(c => c != null).ToArray();
			if (connections == null)
				return;

			engine.InternalConnectionList.Clear();
			// If several attached-file entries exist, the last one is kept as the root.
			foreach (var root in connections.Where(c => c.ConnectionType == ConnectionType.AttachedFile))
				engine.RootConnection = root;

			engine.InternalConnectionList.AddRange(connections.Where(c => c.ConnectionType != ConnectionType.AttachedFile).ToArray());
		}

		/// <summary>
		/// The global vault is loaded only through the current shared vault. Its engine is filled
		/// from the offline copy, if still empty, before the live load.
		/// </summary>
		private static void LoadGlobal(ConnectionEngine engine, BaseConnectionDataSource dataSource)
		{
			if (!dataSource.IsGlobalVaultSupported)
				return;

			if (!engine.IsCurrentSharedVault(dataSource))
				return;

			var globalVaultEngine = dataSource.GlobalVaultDataSource.Engine;
			LoadConnectionsFromOffline(globalVaultEngine);
			LoadConnections(ref globalVaultEngine);
		}

		/// <summary>
		/// Repository listeners and the main form's vault list are refreshed first. The root master
		/// password is then checked only when a real vault is selected.
		/// </summary>
		private static void LoadRepositoryAndValidatePassword(ConnectionEngine engine)
		{
			if (!engine.IsCurrentSharedVault(engine.DataSource))
				return;

			RepositoryManager.InvokeRepositoryChanged(null);
			UIManager.FrmMain?.RefreshRepositories();

			if (!RepositoryConsts.IsNoneRepositoryID(engine.RepositoryID))
			{
				RepositoryManager.CheckRootMasterPassword(engine.DataSource);
			}
		}

		/// <summary>
		/// With intelligent caching the fetched entries are merged into the engine's list;
		/// otherwise they replace it. The stopwatch label follows the same choice.
		/// </summary>
		private static void MergeConnections(ConnectionEngine engine, BaseConnectionDataSource datasource, Connection[] connectionList)
		{
			var isSetAllowed = datasource.IsIntelligentCachingEnabled;
			String setOrMergeText = isSetAllowed ? "Merge" : "Set";
			using (DebugStopwatchManager.Create($"Do{setOrMergeText}Connections - {engine.GetOfflineMode()}"))
			{
				if (isSetAllowed)
					DoMergeConnections(engine, connectionList, true);
				else
					DoSetConnections(engine, connectionList);
			}
		}

		/// <summary>
		/// When settings changed, they are reloaded, which already applies policies once. If that
		/// left the application offline, the load stops, and otherwise policies are applied again.
		/// When nothing changed, cached settings are loaded only if missing, and a refusal throws a
		/// cancel.
		/// </summary>
		private static Boolean ValidatePoliciesPart1(ConnectionEngine engine, Boolean hasChanged)
		{
			var dataSource = engine?.DataSource;
			if (dataSource == null)
				return false;

			if (dataSource.VaultMode != VaultMode.Independent)
			{
				engine.ConnectionCacheID = dataSource.VaultModeParentDataSource.Engine.ConnectionCacheID;
				return true;
			}

			if (hasChanged)
			{
				LoadDataSourceSettingsFromDataSource(engine);
				if (OfflineManager.IsOffline)
					return false;

				var result = ProcessDataSourceSettingsPart1(engine, true);
				if (!result)
					return false;
			}
			else
			{
				using (DebugStopwatchManager.Create("LoadDataSourceSettings - NoChange"))
				{
					if (!engine.Context.IsDataSourceSettingsLoaded)
						dataSource.LoadDataSourceSettings();
				}

				if (!DataSourceManager.ApplyPolicies(engine.DataSourceSettings, false))
					throw new UserCancelConnectionException();
			}

			return true;
		}

		/// <summary>
		/// Only an independent vault whose settings changed runs part 2, and not while offline.
		/// Other vaults return true.
		/// </summary>
		private static Boolean ValidatePoliciesPart2(ConnectionEngine engine, Boolean hasChanged)
		{
			var dataSource = engine?.DataSource;
			if (dataSource == null)
				return false;

			if (dataSource.VaultMode != VaultMode.Independent)
			{
				engine.ConnectionCacheID = dataSource.VaultModeParentDataSource.Engine.ConnectionCacheID;
				return true;
			}

			if (!hasChanged)
				return true;

			if (OfflineManager.IsOffline)
				return false;

			var result = ProcessDataSourceSettingsPart2(engine, true);
			if (!result)
				return false;

			return true;
		}

		/// <summary>
		/// The policies of freshly loaded data source settings, applied before the user's security is
		/// loaded; false stops the load (the same step an unchanged data source runs on its cached settings).
		/// </summary>
		private static Boolean ProcessDataSourceSettingsPart1(ConnectionEngine engine, Boolean isLoadDataSourceSettings)
		{
			return DataSourceManager.ApplyPolicies(engine.DataSourceSettings, isLoadDataSourceSettings);
		}

		/// <summary>
		/// The policies that need the user's security, once it is loaded (the My Account settings
		/// migration among them).
		/// </summary>
		private static Boolean ProcessDataSourceSettingsPart2(ConnectionEngine engine, Boolean doMyAccountSettingsMigration)
		{
			DataSourceManager.ProcessDataSourceSettingsPolicies(engine, doMyAccountSettingsMigration);
			return true;
		}

		/// <summary>
		/// Only a connection with an existing VPN session gets the proxy injected, with its VPN
		/// credential connection ID prepared as a fixed-value credential. The result is true on
		/// both paths.
		/// </summary>
		public static Boolean PrepareProxyTunnelVPN(Connection connection, BaseConnectionDataSource dataSource)
		{
			if (!String.IsNullOrEmpty(connection.VPN.ExistingSessionID))
			{
				var username = connection.VPN.VPNCredentialConnectionID;
				WebBrowserManager.InjectProxy(connection, connection.VPN.ExistingSessionID);
				const CredentialRepositoryDestination destination = CredentialRepositoryDestination.FixedValue;
				CredentialTypeManager.PrepareCredentials(connection, username, destination);
			}

			return true;
		}

		internal static void RefreshMainView()
		{
			if (UIManager.FrmMain == null)
				return;

			// With background refresh disabled, the main view refreshes synchronously; otherwise
			// the refresh is started in the background.
			if (OptionManager.Options.DisableBackgroundRefresh)
				((IConnectionSource)UIManager.FrmMain).RefreshView(false);
			else
				((IConnectionSource)UIManager.FrmMain).BeginRefreshView(false);
		}
		/// <summary>
		/// Finds the data source in the saved sensitive options; an unknown ID does nothing. The
		/// vault choice is saved before switching repositories, and the refresh is run on that data
		/// source's engine.
		/// </summary>
		internal static void SelectRepository(System.Guid dataSourceID, System.Guid repoID)
		{
			var dataSource = OptionManager.OptionSensitive.DataSources.FirstOrDefault(d => d.ID == dataSourceID);
			if (dataSource == null)
				return;

			dataSource.RepositoryID = repoID.ToString();
			OptionManager.SaveOptionsSensitive();
			RepositoryManager.ChangeRepository(repoID);
			UIManager.FrmMain.RefreshRepositories();
			ActionManager.RefreshConnections(false, false, true, true, dataSource.Engine);
		}

		#endregion Methods
	}
}

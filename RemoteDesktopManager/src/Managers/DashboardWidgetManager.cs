/*
 * Keeps a registry of dashboard widget descriptors, built once in the static constructor, and uses
 * it to generate counter, graph and list cards and to decide which widgets are visible. Visibility
 * comes from CurrentDashboardWidgetLayout when one is loaded. A descriptor's default fills in for
 * Default settings, and for every widget when no layout is loaded. RefreshCurrentWidgetLayout
 * fills the layout from the data source, or from the offline engine when offline.
 * SaveConfigurationAsCurrentLayout writes edited configurations to the offline engine and, when
 * online, to the data source, then reloads the root dashboard overview.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Dashboard;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class DashboardWidgetManager
	{
		/// <summary>
		/// Filled only by the static constructor. Its order sets the order of generated cards and
		/// of GetAllDefaultWidgetIDs, and Find returns the first descriptor whose ID matches.
		/// </summary>
		private static readonly List<DashboardWidgetDescriptor> descriptors = new();

		/// <summary>
		/// Null means no layout is loaded, and CanShowWidget then falls back to each descriptor's
		/// default visibility.
		/// </summary>
		public static DashboardWidgetVaultLayout? CurrentDashboardWidgetLayout { get; set; }

		static DashboardWidgetManager()
		{
			RegisterDescriptor(new DashboardWidgetCertificatesCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetEntriesCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetEntryCheckoutsCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetBrokenEntriesCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetExpiredEntriesCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetExpiringEntriesCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetOverdueTasksCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetPAMCheckoutsCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetPendingAccessRequestsCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetApprovedAccessRequestsCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetPendingVaultAccessRequestsCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetUpcomingTasksCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetVaultsCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetSSHKeysCounterDescriptor());
			RegisterDescriptor(new DashboardWidgetEntryTypesGraphDescriptor());
			RegisterDescriptor(new DashboardWidgetPasswordAgesGraphDescriptor());
			RegisterDescriptor(new DashboardWidgetPAMCheckoutsListDescriptor());
			RegisterDescriptor(new DashboardWidgetPendingAccessRequestsListDescriptor());
			RegisterDescriptor(new DashboardWidgetPendingVaultAccessRequestsListDescriptor());
			RegisterDescriptor(new DashboardWidgetUpcomingTodosListDescriptor());
			RegisterDescriptor(new DashboardWidgetEntryCheckoutsListDescriptor());
			RegisterDescriptor(new DashboardWidgetBrokenEntriesListDescriptor());
			RegisterDescriptor(new DashboardWidgetExpiredEntriesListDescriptor());
			RegisterDescriptor(new DashboardWidgetExpiringEntriesListDescriptor());
		}

		public static bool CanShowWidget(string widgetID, int count)
		{
			// With no layout, an unknown widget ID resolves to Always and is shown, and
			// OnlyWhenNotZero hides a widget whose count is 0.
			if (CurrentDashboardWidgetLayout is null)
				return GetDefaultWidgetDefaultVisibility(widgetID) switch
				{
					DashboardWidgetVisibility.Default => true,
					DashboardWidgetVisibility.Always => true,
					DashboardWidgetVisibility.Never => false,
					DashboardWidgetVisibility.OnlyWhenNotZero => count > 0,
					_ => true,
				};

			// Layout configurations are keyed by Guid, so an ID that does not parse is hidden,
			// while a parsed ID with no configuration is shown.
			if (!Guid.TryParse(widgetID, out var widgetGuid))
				return false;

			var widgetConfig = CurrentDashboardWidgetLayout.DashboardWidgetConfigurations.FirstOrDefault(c => c.ID == widgetGuid);

			if (widgetConfig is null)
				return true;
			// Guid.ToString gives lowercase hex, which still matches because Find ignores case.
			// Example: a configuration set to Default whose descriptor defaults to OnlyWhenNotZero
			// resolves to OnlyWhenNotZero, so a count of 0 returns false.
			var visibility = GetResolvedWidgetVisibility(widgetConfig.ID.ToString(), widgetConfig.Visibility);

			return visibility switch
			{
				DashboardWidgetVisibility.Default => true,
				DashboardWidgetVisibility.Always => true,
				DashboardWidgetVisibility.Never => false,
				DashboardWidgetVisibility.OnlyWhenNotZero => count > 0,
				_ => true
			};
		}

		public static IEnumerable<DashboardInfoCard> GenerateCounterWidgets(DashboardWidgetData data)
		{
			// This is a lazy iterator: cards are generated only as the result is enumerated, and
			// again on each enumeration. It skips descriptors the engine does not support,
			// descriptors of another kind, and null cards.
			foreach (var widget in descriptors.Where(x => x.IsSupported(data.Engine)))
			{
				if (widget is not DashboardWidgetCounterDescriptor counter)
					continue;

				var card = counter.GenerateCounter(data);

				if (card is not null)
					yield return card;
			}
		}

		public static IEnumerable<DashboardPieChartCard> GenerateGraphWidgets(DashboardWidgetData data)
		{
			// Same pattern as GenerateCounterWidgets, for graph descriptors.
			foreach (var widget in descriptors.Where(x => x.IsSupported(data.Engine)))
			{
				if (widget is not DashboardWidgetGraphDescriptor graph)
					continue;

				var card = graph.GenerateGraph(data);

				if (card is not null)
					yield return card;
			}
		}

		public static IEnumerable<DashboardEntryCard> GenerateListWidgets(DashboardWidgetData data)
		{
			// Same pattern as GenerateCounterWidgets, for list descriptors.
			foreach (var widget in descriptors.Where(x => x.IsSupported(data.Engine)))
			{
				if (widget is not DashboardWidgetListDescriptor list)
					continue;

				var card = list.GenerateList(data);

				if (card is not null)
					yield return card;
			}
		}

		public static string[] GetAllDefaultWidgetIDs()
		{
			return descriptors.Select(descriptor => descriptor.ID).ToArray();
		}

		public static DashboardWidgetBasicInformation? GetDefaultWidgetBasicInformation(string widgetID, ConnectionEngine engine)
		{
			var descriptor = Find(widgetID);

			if (descriptor is null)
				return null;

			return new DashboardWidgetBasicInformation
			{
				ID = descriptor.ID.ToGuid(),
				DashboardWidgetType = descriptor.Definition.WidgetType,
				Title = descriptor.Definition.Title,
				IsSupported = descriptor.IsSupported(engine)
			};
		}

		public static DashboardWidgetVisibility GetDefaultWidgetDefaultVisibility(string widgetID)
		{
			var descriptor = Find(widgetID);

			// An ID with no registered descriptor falls back to Always, so such widgets stay
			// visible.
			if (descriptor is null)
				return DashboardWidgetVisibility.Always;

			return descriptor.Definition.DefaultVisibility;
		}

		public static DashboardWidgetVisibility GetResolvedWidgetVisibility(string widgetID, DashboardWidgetVisibility visibility)
		{
			// A null or empty ID resolves to Never. Only Default is replaced, by the descriptor's
			// default, and any explicit setting is returned unchanged.
			if (string.IsNullOrEmpty(widgetID))
				return DashboardWidgetVisibility.Never;

			var resolved = visibility;

			if (resolved == DashboardWidgetVisibility.Default)
			{
				resolved = GetDefaultWidgetDefaultVisibility(widgetID);
			}

			return resolved;
		}

		public static Guid GetUserIDForWidgetLayout(BaseConnectionDataSource? dataSource)
		{
			if (dataSource is null)
				return Guid.Empty;

			// Locally saved layouts all use the fixed LocalDataSourceUserID instead of a real
			// user; otherwise the context user's ID is used. Guid.Empty means no user was found,
			// and callers treat it as failure.
			if (dataSource.Dashboard.IsLocalAppDataSave || dataSource.Dashboard.IsLocalDatabaseSave)
			{
				return LocalDataSourceUserID.ToGuid();
			}

			return dataSource.Context?.User?.UserID ?? Guid.Empty;
		}

		/// <summary>
		/// SaveConfigurationAsCurrentLayout also compares against this ID to leave a local layout's
		/// title empty.
		/// </summary>
		public const string LocalDataSourceUserID = "D4F9086B-BF33-4A86-8CF8-C59D4350E15D";

		public static void RefreshCurrentWidgetLayout(ConnectionEngine? engine = null)
		{
			engine ??= EngineCurrencyManager.DataSourceEngine;

			if (engine.IsBackgroundVault())
			{
				return;
			}

			var dataSource = engine.DataSource;

			// && binds tighter than ||, so this exits when there is no dashboard, or when offline
			// and the dashboard does not support offline editing.
			if (dataSource?.Dashboard is null || dataSource.IsOffline && !dataSource.Dashboard.IsOfflineEditSupported)
				return;

			if (!dataSource.IsOffline && !dataSource.IsReady)
				return;

			if (dataSource.UserCancelled)
				return;

			// Only this exit clears the layout; the earlier exits keep whatever layout was loaded
			// before.
			if (!dataSource.Dashboard.IsSupported)
			{
				CurrentDashboardWidgetLayout = null;
				return;
			}

			var userID = GetUserIDForWidgetLayout(dataSource);

			if (userID == Guid.Empty)
			{
				LogManager.LogDebug("Refresh Widget Layout - Failed to get user ID", DebugLevel.Error);
				return;
			}

			if (!dataSource.IsOffline)
			{
				// Online, the layout is fetched by user ID and repository ID, with Guid.Empty as
				// the first argument.
				CurrentDashboardWidgetLayout = dataSource.Dashboard.GetDashboardVaultLayoutByID(Guid.Empty, userID, engine.RepositoryID.ToGuid());
			}
			else
			{
				CurrentDashboardWidgetLayout = engine.OfflineEngine?.DashboardInfo?.OfflineDashboardWidgetLayout?.Layouts?.FirstOrDefault();
			}

			if (!dataSource.IsOffline)
			{
				// Copies the fetched layout into the offline engine so a later offline refresh can
				// read it back through the branch above.
				engine?.OfflineEngine?.UpdateOfflineDashboardInfo(CurrentDashboardWidgetLayout, userID);
			}
		}

		public static void SaveConfigurationAsCurrentLayout(DashboardWidgetConfiguration[] widgetConfigurations)
		{
			var dataSource = ConnectionManager.DataSource;

			if (dataSource is null)
				return;

			var userID = GetUserIDForWidgetLayout(dataSource);

			if (userID == Guid.Empty)
			{
				LogManager.LogDebug("Change Widget Visibility - Failed to get user ID", DebugLevel.Error);
				return;
			}

			var isLayoutNew = false;

			// With no loaded layout, a new private layout is created, and it is later added rather
			// than edited. Its title is empty for the local user and otherwise names the current
			// user.
			if (CurrentDashboardWidgetLayout is null)
			{
				isLayoutNew = true;
				CurrentDashboardWidgetLayout = new DashboardWidgetVaultLayout
				{
					ID = Guid.NewGuid(),
					VaultID = "00000000-0000-0000-0000-000000910BA1".ToGuid(),
					IsPrivate = true,
					Title = userID == LocalDataSourceUserID.ToGuid() ? string.Empty : string.Format(UIResources.lblUserXsLayout,dataSource.Context.User.UserEntity.Display),
					DashboardWidgetConfigurations = Array.Empty<DashboardWidgetConfiguration>()
				};
			}
			// ToArray stores a copy, so later changes to the caller's array do not reach the
			// layout.
			CurrentDashboardWidgetLayout.DashboardWidgetConfigurations = widgetConfigurations.ToArray();
			// The offline copy is always updated, while the data source is written only when not
			// offline.
			dataSource.MetaOfflineEngine?.UpdateOfflineDashboardInfo(CurrentDashboardWidgetLayout, userID);

			if (!OfflineManager.IsOffline)
			{
				if (isLayoutNew)
				{
                    dataSource.Dashboard.AddDashboardVaultLayout(CurrentDashboardWidgetLayout, userID);
				}
				else
				{
					dataSource.Dashboard.EditDashboardVaultLayout(CurrentDashboardWidgetLayout, userID);
                }
			}

			// Reloads the root dashboard overview so the saved configuration is shown.
			LoadRootDashboardOverview();
        }

		private static DashboardWidgetDescriptor? Find(string widgetID)
		{
			return descriptors.Find(descriptor => string.Equals(widgetID, descriptor.ID, StringComparison.OrdinalIgnoreCase));
		}

		private static void RegisterDescriptor(DashboardWidgetDescriptor descriptor)
		{
			descriptors.Add(descriptor);
		}

		private static void LoadRootDashboardOverview()
		{
			UIService.LoadRootDashboardOverView();
        }
	}
}

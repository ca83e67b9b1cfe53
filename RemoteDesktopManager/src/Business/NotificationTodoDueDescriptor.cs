/*
 * Produces to-do due notices for the current engine and, where supported, for the private vault
 * and global engines. Refresh returns an empty array when there is no data source, when the engine
 * is offline, when to-dos are unsupported or when auto-refresh of to-dos is off. Otherwise it
 * computes one due cutoff and has Process append one entry per open to-do from each engine into a
 * shared list. Each entry is tagged with the destination it came from.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
	public partial class NotificationTodoDueDescriptor : NotificationInfoDescriptor
	{
		public NotificationTodoDueDescriptor() : base("TodoDue", null, null)
		{
		}

		public override NotificationInfo[] Refresh(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
		{
			NotificationInfo[] array;
			// Stored before the checks, so CurrentEngine is updated even when no notices are
			// returned.
			this.CurrentEngine = engine;
			if (this.CurrentEngine.DataSource == null || this.CurrentEngine.IsOffline)
			{
				array = Array.Empty<NotificationInfo>();
			}
			else if (!TodoManager.IsSupported(this.CurrentEngine) || !OptionManager.Options.AutoRefreshTodo)
			{
				array = Array.Empty<NotificationInfo>();
			}
			else
			{
				List<NotificationInfo> notificationInfos = new List<NotificationInfo>();
				try
				{
					int notificationTodoDueDays = OptionManager.Options.NotificationTodoDueDays;
					DateTime nowDate = DateTime.Now.Date;
					// The cutoff is today's midnight plus the option's days plus one. For example,
					// 3 days gives midnight four days ahead, and 0 or a negative value gives the
					// next midnight.
					nowDate = nowDate.AddDays((double)(notificationTodoDueDays > 0 ? notificationTodoDueDays + 1 : 1));
					// Database goes first, then the private vault, then the global vault, and
					// entries appear in the result in that order.
					this.Process(this.CurrentEngine, Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination.Database, nowDate, notificationInfos);
					if (this.CurrentEngine.DataSource.Security.IsPrivateVaultSupported)
					{
						ConnectionEngine privateVaultEngine = EngineCurrencyManager.PrivateVaultEngine;
						if (privateVaultEngine != null)
						{
							this.Process(privateVaultEngine, Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination.PrivateVault, nowDate, notificationInfos);
						}
					}
					if (this.CurrentEngine.DataSource.IsGlobalVaultSupported)
					{
						ConnectionEngine globalEngine = EngineCurrencyManager.GlobalEngine;
						if (globalEngine != null)
						{
							this.Process(globalEngine, Daldevel.RemoteDesktopManager.ConnectionDataSourceDestination.Vault, nowDate, notificationInfos);
						}
					}
				}
				catch (Exception exception)
				{
					// A failure in any engine is only logged; entries already appended by earlier
					// Process calls are still returned.
					LogManager.LogDebug(exception, false, true);
				}
				array = notificationInfos.ToArray();
			}
			return array;
		}

		/// <summary>
		/// One notice for each open to-do of the engine due before <paramref name="dueDate"/>: an
		/// overdue one requires action, the others warn with their days left.
		/// </summary>
		private void Process(ConnectionEngine engine, ConnectionDataSourceDestination destination, DateTime dueDate, List<NotificationInfo> result)
		{
			foreach (var todo in TodoManager.GetTodos(new Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilter { DueEndDateTime = dueDate }, engine))
			{
				// Skips to-dos that have no due date or are already complete, even if the filter
				// returned them.
				if (todo.DueDate == null || todo.StatusValue == TodoStatus.Complete)
				{
					continue;
				}
				bool overdue = TodoManager.IsOverdue(todo);
				var ni = this.CreateNotificationInfo(todo.Name, NotificationInfoType.Todo, overdue ? NotificationInfoLevel.ActionRequired : NotificationInfoLevel.Warning, SvgNames.Todo);
				ni.Date = todo.DueDate;
				ni.Days = TodoManager.GetExpirationDays(todo);
				ni.TodoID = todo.ID.ToString();
				ni.SourceDestination = destination;
				result.Add(ni);
			}
		}
	}
}

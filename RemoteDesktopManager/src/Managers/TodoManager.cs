using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class TodoManager
{
    public const string CurrentUserVariableName = "$CURRENT_USER$";
    /// <summary>
    /// A filter can carry this placeholder ID in UserInfoID; ReplaceVariables swaps it for the
    /// logged-in user's ID before querying.
    /// </summary>
    public static readonly Guid CurrentUserVariableGuid = new Guid("797F6C21-496E-434F-BE7C-C1F010C177A2");

    public static bool IsSupported(ConnectionEngine engine = null)
    {
        if (engine == null)
        {
            engine = EngineCurrencyManager.CurrentUIEngine;
        }

        return ConnectionManager.IsReady &&
               engine.DataSource != null &&
               engine.DataSource.Todo.IsSupported &&
               !engine.IsOffline &&
               (!engine.IsPrivate || EngineCurrencyManager.PrivateVaultEngine.DataSource.PrivateVaultConnectionTypeResolved == PrivateVaultConnectionType.Local);
    }

    public static bool IsUserSupported
    {
        get
        {
            return ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsUserSupported;
        }
    }

    public static void AssignTodoStatus(Connection connection, TodoEntity todo, TodoStatus todoStatus)
    {
        if (todo == null)
        {
            return;
        }

        todo.Status = (int)todoStatus;

        SaveTodoEntity(connection, todo);
    }

    public static void AssignTodoUser(Connection connection, TodoEntity todo, Guid userGuid)
    {
        if (todo == null || connection == null)
        {
            return;
        }

        todo.AssignedToUserID = userGuid;

        SaveTodoEntity(connection, todo);
    }

    public static int GetExpirationDays(TodoEntity todo)
    {
        // Counts whole calendar days because the time of day is dropped from both dates: due
        // tomorrow gives 1, today 0, yesterday -1. A missing due date also gives -1.
        return todo?.DueDate == null ? -1 : (int)Math.Ceiling((todo.DueDate.Value.Date - DateTime.Now.Date).TotalDays);
    }

    public static SortableBindingList<TodoEntity> GetTodos(TodoFilter todoFilter, ConnectionEngine engine = null)
    {
        if (engine == null)
        {
            engine = EngineCurrencyManager.CurrentUIEngine;
        }

        // When offline, the result is empty and the filter is left unchanged.
        if (engine.IsOffline)
        {
            return new SortableBindingList<TodoEntity>();
        }

        // Rewrites the caller's filter in place, so the placeholder is gone once this returns.
        ReplaceVariables(todoFilter, engine);

        List<TodoEntity> tmpTodo = null;
        // Query failures are logged and treated as no results; a data source that is not logged in
        // also yields an empty list.
        try
        {
            if (engine.DataSource.IsLogged)
            {
                tmpTodo = engine.DataSource.Todo.GetTodo(todoFilter);
            }
        }
        catch (Exception ex)
        {
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
        }

        tmpTodo ??= new List<TodoEntity>();

        var todo = new List<TodoEntity>();
        foreach (var t in tmpTodo)
        {
            // Items without a status are kept, while Complete items are kept only when the filter
            // includes deleted ones.
            if (t.Status == null || t.StatusValue != TodoStatus.Complete || todoFilter.IncludeDeleted)
            {
                // An item linked to a connection is kept only while that connection can still be
                // found.
                if (t.ConnectionID == null || BusinessManager.ConnectionService.FindConnection(t.ConnectionID) != null)
                {
                    todo.Add(t);
                }
            }
        }

        return new SortableBindingList<TodoEntity>(todo);
    }

    public static bool IsExpiring(TodoEntity todo)
    {
        if (todo?.DueDate == null)
        {
            return false;
        }

        // A notification window below one day switches expiring notices off.
        if (OptionManager.Options.NotificationTodoDueDays < 1)
        {
            return false;
        }

        var days = GetExpirationDays(todo);
        // Due today (0) or overdue does not count as expiring; with a 3-day window, items due in 1
        // to 3 days do.
        return days > 0 && days <= OptionManager.Options.NotificationTodoDueDays;
    }

    public static bool IsOverdue(TodoEntity todo)
    {
        // Compares the full due date and time with now, so a due date at midnight is overdue all
        // that day even though GetExpirationDays reports 0.
        return todo?.DueDate != null && todo.DueDate < DateTime.Now;
    }

    public static void SaveTodoEntity(Connection connection, TodoEntity todo, BaseConnectionDataSource dataSource = null)
    {
        GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);
        SaveTodo(todo, dataSource);
    }

    private static void ReplaceVariables(TodoFilter todoFilter, ConnectionEngine engine = null)
    {
        if (ArrayUtils.IsNullOrEmpty(todoFilter.UserInfoID))
        {
            return;
        }

        // FirstOrDefault yields Guid.Empty when the placeholder is absent, and the check below
        // relies on that.
        var currentUser = todoFilter.UserInfoID.FirstOrDefault(u => u == CurrentUserVariableGuid);
        if (currentUser != Guid.Empty)
        {
            var list = todoFilter.UserInfoID.ToList();
            // Removes only the first placeholder; with no user ID available, the placeholder is
            // simply dropped.
            list.Remove(currentUser);
            var userId = engine?.DataSource.Context.User.UserID;
            if (userId != null)
            {
                list.Add(userId.Value);
            }
            todoFilter.UserInfoID = list.ToArray();
        }
    }

    private static void SaveTodo(TodoEntity todo, BaseConnectionDataSource dataSource = null)
    {
        if (todo == null)
        {
            return;
        }

        // Defaults to the connection manager's data source, not any engine's.
        if (dataSource == null)
        {
            dataSource = ConnectionManager.DataSource;
        }

        dataSource.Todo.SaveTodo(todo);
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class TodoSubDataSource : SubDataSource
	{
		#region Constructor

		public TodoSubDataSource()
		{
		}

		#endregion Constructor

		#region Members

		public virtual bool IsSupported => false;

		#endregion Members

		#region Functions

		public virtual void DeleteTodos(Connection connection, IDbTransaction transaction)
		{
		}

		public virtual List<TodoEntity> GetTodo(TodoFilter filter)
		{
			// Each call builds a new empty list, so callers can add to it without affecting other
			// results.
			return new List<TodoEntity>();
		}

		public virtual void SaveTodo(TodoEntity todo)
		{
		}

		public virtual bool TodoExists(Guid id)
		{
			return false;
		}

		#endregion Functions
	}
}

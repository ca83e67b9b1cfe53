using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// DatabaseTodoSubDataSource is an abstract class to be inherited.
    /// </summary>
    /// <seealso cref="DataSources.TodoSubDataSource" />
    public abstract class DatabaseTodoSubDataSource : TodoSubDataSource
    {
        /// <summary>
        /// Gets a value indicating whether this instance is supported.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is supported; otherwise, <c>false</c>.
        /// </value>
        public override bool IsSupported => true;

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        protected DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;

        /// <summary>
        /// Each column has one ? mark, and the insert array in SaveTodo supplies its values in this
        /// same column order; {0} takes the table prefix.
        /// </summary>
        private const string TODO_SQL_INSERT = "INSERT INTO " +
                                               "{0}Todo (ID, ConnectionID, DueDate, Name, Priority, Data, UserInfoID, ClosedDate, IsPrivate, CustomField1, CustomField2, CustomField3, Comment, Status, AssignedToUserID, CreationDate, CreatedByUserName, CreatedByLoggedUserName, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName) " +
                                               "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";

        /// <summary>
        /// Leaves ID, ConnectionID, CreationDate and the CreatedBy columns untouched, so an update
        /// never moves a to-do to another entry or changes its creation audit; ID is the last ? and
        /// so the last parameter in SaveTodo's update array.
        /// </summary>
        private const string TODO_SQL_UPDATE = @"
UPDATE {0}Todo
SET 
    DueDate = ?
    ,Name = ?
    ,Priority = ?
    ,Data = ?
    ,UserInfoID = ?
    ,ClosedDate = ?
    ,IsPrivate = ?
    ,CustomField1 = ?
    ,CustomField2 = ?
    ,CustomField3 = ?
    ,Comment = ?
    ,Status = ?
    ,AssignedToUserID = ?
    ,ModifiedDate = ?
    ,ModifiedUsername = ?
    ,ModifiedLoggedUserName = ?
 WHERE ID = ?";


        /// <summary>
        /// Deletes the to dos by their connection id.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="transaction">The transcation to use, can be null.</param>
        public override void DeleteTodos(Connection connection, IDbTransaction transaction)
        {
            // connection is dereferenced without a check, so a null connection throws before any
            // SQL runs; the transaction is passed straight through to ExecuteNonQuery.
            var args = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
            };

            DataSource.ExecuteNonQuery(
                $"DELETE FROM {DataSource.SQLTablePrefix}Todo WHERE ConnectionID = ?",
                transaction, args);
        }

        /// <summary>
        /// Returns null for a null filter or when GetData yields null; otherwise it returns a list,
        /// which is empty when nothing matches. Conditions are combined with AND, and a filter with
        /// no fields set selects every row of the table.
        /// </summary>
        public override List<TodoEntity> GetTodo(TodoFilter todoFilter)
        {
            if (todoFilter == null)
                return null;

            var sql = $"SELECT * FROM {DataSource.SQLTablePrefix}Todo";
            var parameters = new List<IDbDataParameter>();

            var where = new List<string>();

            if (todoFilter.TodoID.HasValue)
            {
                parameters.Add(DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(todoFilter.TodoID)));
                where.Add(" ID = ? ");
            }

            if (todoFilter.ConnectionID.HasValue)
            {
                parameters.Add(DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(todoFilter.ConnectionID)));
                where.Add(" ConnectionID = ? ");
            }

            // The filter's UserInfoID values are matched against the AssignedToUserID column.
            if (!ArrayUtils.IsNullOrEmpty(todoFilter.UserInfoID))
            {
                var count = 0;
                string inClause = null;

                // count only makes the parameter names distinct (@AssignedToUserID0,
                // @AssignedToUserID1, ...), while inClause grows by one ? per value; for example,
                // three users give "?, ?, ?".
                todoFilter.UserInfoID.ForEach(u =>
                {
                    parameters.Add(DataSource.CreateParameter("@AssignedToUserID" + count.ToString(CultureInfo.InvariantCulture), DataSource.GetGuidDBValue(u)));

                    count++;

                    inClause = inClause == null ? "?" : inClause + ", ?";
                });

                // A single value uses an equality test instead of IN; the one parameter added
                // above binds to its ?.
                if (todoFilter.UserInfoID.Length == 1)
                {
                    where.Add(" AssignedToUserID = ? ");
                }
                else
                {
                    where.Add(" AssignedToUserID IN ( " + inClause + " ) ");
                }
            }

            // Same pattern for statuses, each bound as-is and matched against the Status column.
            if (!ArrayUtils.IsNullOrEmpty(todoFilter.Status))
            {
                var count = 0;
                string inClause = null;

                todoFilter.Status.ForEach(u =>
                {
                    parameters.Add(DataSource.CreateParameter("@Status" + count.ToString(CultureInfo.InvariantCulture), u));

                    count++;

                    inClause = inClause == null ? "?" : inClause + ", ?";
                });


                if (todoFilter.Status.Length == 1)
                {
                    where.Add(" Status = ? ");
                }
                else
                {
                    where.Add(" Status IN ( " + inClause + " ) ");
                }
            }

            // A range applies only when both ends are set, so a single bound is ignored; BETWEEN
            // includes both ends.
            if (todoFilter.DueStartDateTime != null && todoFilter.DueEndDateTime != null)
            {
                parameters.Add(DataSource.CreateParameter("@DueDateStart", todoFilter.DueStartDateTime));
                parameters.Add(DataSource.CreateParameter("@DueDateEnd", todoFilter.DueEndDateTime));
                where.Add(" (DueDate BETWEEN ? AND ?) ");
            }

            if (todoFilter.CreationStartDateTime != null && todoFilter.CreationEndDateTime != null)
            {
                parameters.Add(
                    DataSource.CreateParameter("@CreationDateStart", todoFilter.CreationStartDateTime));
                parameters.Add(DataSource.CreateParameter("@CreationDateEnd", todoFilter.CreationEndDateTime));
                where.Add(" (CreationDate BETWEEN ? AND ?) ");
            }

            var stringBuilder = new StringBuilder(sql);
            // WHERE is written only when parameters exist; every condition above adds at least one
            // parameter, so the conditions and the WHERE keyword always appear together.
            if (parameters.Count > 0)
            {
                stringBuilder.AppendLine(" WHERE ");
            }

            // Conditions are joined by AND, with a line break after the last one; for example, ID
            // and Status filters produce " ID = ? " AND " Status = ? " on separate lines.
            for (var i = 0; i < where.Count; i++)
            {
                stringBuilder.Append(where[i]);
                if (where.Count > 1 && i < where.Count - 1)
                {
                    stringBuilder.AppendLine(" AND ");
                }
                else
                {
                    stringBuilder.AppendLine(string.Empty);
                }
            }

            // Parameters were added in the same order their ? marks appear in the WHERE text,
            // which positional binding needs.
            var data = DataSource.GetData(stringBuilder.ToString(), parameters.ToArray());

            if (data == null)
                return null;

            var todoList = new List<TodoEntity>();

            foreach (DataRow row in data.Rows)
            {
                var todo = new TodoEntity();
                todo.FromDataRow(row);
                todoList.Add(todo);
            }

            return todoList;
        }

        public override void SaveTodo(TodoEntity todo)
        {
            if (todo == null) 
                return;

            if (!TodoExists(todo.ID))
            {
                // CreationDate comes from the entity, while the created-by and modified-by names
                // come from the current session; a null ClosedDate or AssignedToUserID is bound as
                // DBNull.
                var args = new IDbDataParameter[]
                {
                    DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(todo.ID)),
                    DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(todo.ConnectionID)),
                    DataSource.CreateParameter("@DueDate", todo.DueDate),
                    DataSource.CreateParameter("@Name", todo.Name),
                    DataSource.CreateParameter("@Priority", todo.Priority),
                    DataSource.CreateParameter("@Data", todo.Data),
                    DataSource.CreateParameter("@UserInfoID", DataSource.GetGuidDBValue(Context.User.UserID)),
                    DataSource.CreateParameter("@ClosedDate", todo.ClosedDate== null ? (object)DBNull.Value : todo.ClosedDate.Value),
                    DataSource.CreateParameter("@IsPrivate", todo.IsPrivate),
                    DataSource.CreateParameter("@CustomField1", todo.CustomField1),
                    DataSource.CreateParameter("@CustomField2", todo.CustomField2),
                    DataSource.CreateParameter("@CustomField3", todo.CustomField3),
                    DataSource.CreateParameter("@Comment", todo.Comment),
                    DataSource.CreateParameter("@Status", todo.Status),
                    DataSource.CreateParameter("@AssignedToUserID", todo.AssignedToUserID == null ? (object)DBNull.Value : DataSource.GetGuidDBValue(todo.AssignedToUserID.Value)),
                    DataSource.CreateParameter("@CreationDate", todo.CreationDate),
                    DataSource.CreateParameter("@CreatedByUserName", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                    DataSource.CreateParameter("@CreatedByLoggedUserName", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 0)),
                    DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 0))
                };


                DataSource.ExecuteNonQuery(string.Format(TODO_SQL_INSERT, DataSource.SQLTablePrefix), args);
            }
            else
            {
                var args = new IDbDataParameter[]
                {
                    DataSource.CreateParameter("@DueDate", todo.DueDate),
                    DataSource.CreateParameter("@Name", todo.Name),
                    DataSource.CreateParameter("@Priority", todo.Priority),
                    DataSource.CreateParameter("@Data", todo.Data),
                    DataSource.CreateParameter("@UserInfoID", DataSource.GetGuidDBValue(Context.User.UserID)),
                    DataSource.CreateParameter("@ClosedDate", todo.ClosedDate == null ? (object)DBNull.Value : todo.ClosedDate.Value),
                    DataSource.CreateParameter("@IsPrivate", todo.IsPrivate),
                    DataSource.CreateParameter("@CustomField1", todo.CustomField1),
                    DataSource.CreateParameter("@CustomField2", todo.CustomField2),
                    DataSource.CreateParameter("@CustomField3", todo.CustomField3),
                    DataSource.CreateParameter("@Comment", todo.Comment),
                    DataSource.CreateParameter("@Status", todo.Status),
                    DataSource.CreateParameter("@AssignedToUserID", todo.AssignedToUserID == null ? (object)DBNull.Value : DataSource.GetGuidDBValue(todo.AssignedToUserID.Value)),
                    DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter("@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                    DataSource.CreateParameter("@ModifiedLoggedUserName", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 0)),
                    DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(todo.ID)),
                };


                DataSource.ExecuteNonQuery(string.Format(TODO_SQL_UPDATE, DataSource.SQLTablePrefix), args);
            }

        }

        /// <summary>
        /// Counts the rows with the given ID. Convert.ToInt32 accepts whichever numeric type the
        /// provider returns for count(*), and any count above zero means the to-do exists.
        /// </summary>
        public override bool TodoExists(Guid id)
        {
            var args = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(id)),
            };

            return Convert.ToInt32(DataSource.ExecuteScalar($"SELECT count(*) FROM {DataSource.SQLTablePrefix}Todo WHERE ID = ?;", args)) > 0;
        }
    }
}

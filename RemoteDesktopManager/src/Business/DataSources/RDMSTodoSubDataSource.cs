using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSTodoSubDataSource : TodoSubDataSource
    {
        public override bool IsSupported
        {
            get { return true; }
        }
        
        protected RDMSConnectionDataSource DataSource
        {
            // The 'as' cast yields null when Parent is not an RDMSConnectionDataSource.
            get { return Parent as RDMSConnectionDataSource; }
        }

        public override void DeleteTodos(Connection connection, IDbTransaction transaction)
        {
        }

        public override List<TodoEntity> GetTodo(TodoFilter todoFilter)
        {
            if (todoFilter == null)
            {
                return null;
            }
            RDMSTodoFilter filter = new RDMSTodoFilter();
            filter.TodoID = todoFilter.TodoID;
            filter.ConnectionID = todoFilter.ConnectionID;
            filter.UserInfoIDs = todoFilter.UserInfoID;
            filter.DueStartDateTime = todoFilter.DueStartDateTime;
            filter.DueEndDateTime = todoFilter.DueEndDateTime;
            filter.CreationStartDateTime = todoFilter.CreationStartDateTime;
            filter.CreationEndDateTime = todoFilter.CreationEndDateTime;
            filter.Active = todoFilter.Active;
            
            // Status is copied only when it has elements, with each value converted to int.
            // Otherwise the RDMS filter keeps its own default Status.
            if (!ArrayUtils.IsNullOrEmpty(todoFilter.Status))
            {
                filter.Status = todoFilter.Status.Cast<int>().ToArray();
            }
            
            TodoEntity[] data = DataSource.Client.GetTodoData(filter);
            // A null result from the client is passed on as null, not as an empty list.
            if (data != null)
            {
                return data.ToList();
            }
            
            return null;
        }

        public override void SaveTodo(TodoEntity todo)
        {
            if (todo == null)
            {
                return;
            }
            
            // Any UserInfoID already on the entity is replaced by the current user's ID.
            todo.UserInfoID = Context.User.UserID;
            
            BaseResultEntity result = DataSource.Client.SaveTodo(todo);
            if (result.Result != SaveResult.Success)
            {
                Managers.UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveToDo, (string)result, false);
            }
        }
    }
}

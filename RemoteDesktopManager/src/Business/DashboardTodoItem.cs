using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardTodoItem
    {
        public DashboardTodoItem(TodoEntity todoEntity, bool isExpiring, bool isOverdue)
        {
            TodoEntity = todoEntity;
            IsExpiring = isExpiring;
            IsOverdue = isOverdue;
        }

        public bool IsExpiring { get; private set; }
        public bool IsOverdue { get; private set; }
        public TodoEntity TodoEntity { get; private set; }
    }
}

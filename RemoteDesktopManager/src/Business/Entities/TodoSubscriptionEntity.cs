using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TodoSubscriptionEntity : SubscriptionEntity
    {
        static TodoSubscriptionEntity()
        {
            TodoSubscriptionEntity.AllId = Guid.Empty;
            TodoSubscriptionEntity.TodoNotAssignedId = new Guid("{0FEDED29-C3A3-4A2C-B925-0D38FDD1CD90}"); //NOCONSTLOCCHK
        }

        public TodoSubscriptionEntity()
        {
        }

        /// <summary>
        /// The private setters leave the static constructor as the only place these values are
        /// assigned.
        /// </summary>
        public static Guid AllId
        {
            get;
            private set;
        }

        public static Guid TodoNotAssignedId
        {
            get;
            private set;
        }
    }
}

using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What LogSubDataSource.DeleteHistory deletes: a scope, and optionally one entry, one history record
    /// or a date limit.
    /// </summary>
    public class DeleteHistoryFilter
    {
        public DeleteHistoryFilter()
        {
        }

        public DeleteHistoryFilter(DeleteHistoryScope scope)
        {
            this.Scope = scope;
        }

        public DeleteHistoryScope Scope { get; set; }

        public DeleteHistoryMode Mode { get; set; }

        public Guid? ConnectionID { get; set; }

        public int? HistoryID { get; set; }

        public Guid? HistoryUuid { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}

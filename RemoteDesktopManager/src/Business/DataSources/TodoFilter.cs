using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Criteria of TodoSubDataSource.GetTodo; an unset criterion doesn't filter.
    /// </summary>
    public class TodoFilter
    {
        public Guid? TodoID { get; set; }

        public Guid? ConnectionID { get; set; }

        public Guid[] UserInfoID { get; set; }

        public TodoStatus[] Status { get; set; }

        public DateTime? DueStartDateTime { get; set; }

        public DateTime? DueEndDateTime { get; set; }

        public DateTime? CreationStartDateTime { get; set; }

        public DateTime? CreationEndDateTime { get; set; }

        public bool? Active { get; set; }

        public bool IncludeDeleted { get; set; }
    }
}

using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The to-do list's filter as the options keep it: each criterion with the box that turns it on.
    /// A preset date range is worked out again from DueDateFilter each time; the dates are kept only
    /// for a custom range.
    /// </summary>
    [Serializable]
    public class TodoFilterOption
    {
        public bool AutoRefreshChecked { get; set; }

        public bool DueDateChecked { get; set; }

        public DateFilter DueDateFilter { get; set; }

        public DateTime? DueEndDateTime { get; set; }

        public DateTime? DueStartDateTime { get; set; }

        public TodoStatus[] Status { get; set; }

        public bool StatusChecked { get; set; }

        public Guid[] UserInfoID { get; set; }

        public bool UserInfoIDChecked { get; set; }

        public TodoFilter AsTodoFilter()
        {
            var filter = new TodoFilter();
            if (DueDateChecked)
            {
                filter.DueStartDateTime = BusinessHelper.GetStartDate(DueDateFilter, DueStartDateTime);
                filter.DueEndDateTime = BusinessHelper.GetEndDate(DueDateFilter, DueEndDateTime);
            }

            if (UserInfoIDChecked)
            {
                filter.UserInfoID = UserInfoID;
            }

            if (StatusChecked)
            {
                filter.Status = Status;
            }

            return filter;
        }
    }
}

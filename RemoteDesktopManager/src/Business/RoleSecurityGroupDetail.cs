/*
 * Records, for one security group ID, whether it may add, delete, edit and view. Every flag starts
 * false, and the only constructor requires the ID.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class RoleSecurityGroupDetail
    {
        public RoleSecurityGroupDetail(string id)
        {
            ID = id;
        }

        public bool CanAdd { get; set; }
        public bool CanDelete { get; set; }
        public bool CanEdit { get; set; }
        public bool CanView { get; set; }
        public string ID { get; set; }
    }
}

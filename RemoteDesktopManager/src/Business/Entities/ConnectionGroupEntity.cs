/*
 * Links one connection, by its Guid, to a group name, with an integer ID that starts at 0 and a
 * group name that starts as empty text.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionGroupEntity
    {
        public ConnectionGroupEntity()
        {
            GroupName = string.Empty;
        }

        public Guid ConnectionID { get; set; }

        [DefaultValue("")]
        public string GroupName { get; set; }

        [DefaultValue(0)]
        public int ID { get; set; }
    }
}

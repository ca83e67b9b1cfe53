using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entries an action on several entries could not cover, by missing right; the permission
    /// result window shows one list per right.
    /// </summary>
    public class PermissionsResult
    {
        public List<Connection> CanAddList { get; set; }

        public CanEditResult CanEditResult { get; set; }

        public List<Connection> CanMoveList { get; set; }

        public List<Connection> CanViewPasswordList { get; set; }

        public List<Connection> CanViewSensitiveInformationList { get; set; }
    }
}
